/*
 * Carries only what BaseModel<DynamicPvModel> provides, adding no fields or methods.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DynamicPvModel : BaseModel<DynamicPvModel>
{
    public DynamicPvModel()
    {
    }
}
