/*
 * Static scoring helpers that return fixed values. getHealth and both weapon strengths give 1. The
 * distance score is 0.1, since clamping 1 into 50..500 gives 50, and 50 / 500 = 0.1.
 */
using UnityEngine;

public class Feature {
    
    public Feature () { }

    public static float getHealth (Unit unit) {
        return 1;
    }
    
    public static float getDistanceToItem(Unit bot, ObjectEnumerations itemType) {
        float animatController = 1f;
         
        return (animatController < 0) ? 1 : Mathf.Clamp(animatController, 50, 500) / 500;
    }
    
    public static float getIndividualWeaponStrength(Unit bot, ObjectEnumerations weaponType) {
        return 1;
    }
    
    public static float getTotalWeaponStrength(Unit bot) {
        return 1;
    }
    
    private double getMaxRoundsBotCanCarryForWeapon(int WeaponType) {
        return 1;
    }
}
