/*
 * Declares four public string constants holding the version numbers "0.00", "2.00", "3.00" and
 * "4.00".
 */
using System;
using UnityEngine;
using C5;
using SimpleJSON;
using Guid = System.Guid;

public class GameStateVPDispatcher
{
    public const string VersionParser000 = "0.00";
    public const string VersionParser200 = "2.00";
    public const string VersionParser300 = "3.00";
    public const string VersionParser400 = "4.00";
}
