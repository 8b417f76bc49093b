using UnityEngine;

public class CriticalHitHelper
{
    public CriticalHitHelper() {
    }

    public static bool tryCriticalHit(int criticalHitProb, float criticalHitMult, ref int damage) {
        int r = Utils.genNextDeterministicRandNum(100) + 1;//+1 para que numeros vayan del 1 al 100 (sin el +1 van de 0 al 99)

        if (r <= criticalHitProb) {
            // The bonus is added to the base and truncated. For example, damage 10 with mult 0.25
            // gives 10 + 2 = 12.
            damage = damage + (int)((float)damage * criticalHitMult);
            return true;
        }
        return false;
    }
}
