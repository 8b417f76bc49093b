/*
 * Declares a serializable BaseModel type with no members of its own.
 */
using UnityEngine;
using System;

[Serializable]
public class PowerLevelExperiencModel : BaseModel<PowerLevelExperiencModel>
{

}
