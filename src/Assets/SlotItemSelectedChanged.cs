/*
 * Declares a callback taking one HeroItemModel.SlotName and returning nothing.
 */
using UnityEngine;

public delegate void SlotItemSelectedChanged (HeroItemModel.SlotName slotSelectedName);
