/*
 * Delegate types for callbacks about battle-map units, buildings and projectiles, and for showing,
 * recolouring, tinting, blinking or clearing actions on a named customization part.
 */
using UnityEngine;

public delegate void UnitDelegate(Unit unit);
public delegate void BuildingDelegate(Building building);
public delegate void ProjectileDelegate(Projectile projectile);

public delegate void CustomizationChanged(string name, bool show);
public delegate void CustomizationColorChanged(string name, Color color);
public delegate void CustomizationTintByColor(string name, float sec, Color startColor, Color endColor);
public delegate void CustomizationBlinkBy(string name, float startDelay, float blinkTime, int nTimes, bool isVisible, float minAlpha, float maxAlpha);
public delegate void RemoveAllActions(string name);
