/*
 * Serializable animation record with public fields only and no methods, built on BaseModel
 * parameterized with itself.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AnimationModel : BaseModel<AnimationModel>
{
  public string Name;

  public bool HasDirections;

  public int VariationWeight;

  public int ActionFrame;

  public string ExportName;

  public bool Looping;
}
