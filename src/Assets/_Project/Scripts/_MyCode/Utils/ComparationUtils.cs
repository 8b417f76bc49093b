// Compares a value received with the value held here and logs the ones that differ.
using UnityEngine;

public static class ComparationUtils
{
    public static bool compareAndLog(string name, double received, double held, Comparation comparation)
    {
        bool ok;
        switch (comparation)
        {
            case Comparation.greater:
                ok = received > held;
                break;
            case Comparation.lessOrEqual:
                ok = received <= held;
                break;
            default:
                ok = received == held;
                break;
        }
        if (!ok)
        {
            Debug.LogWarning("Check failed for " + name + ": " + received + " is not " + comparation + " " + held);
        }
        return ok;
    }
}
