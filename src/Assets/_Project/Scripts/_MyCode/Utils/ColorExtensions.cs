// Colour helpers.
using UnityEngine;

public static class ColorExtensions
{
    public static Color getRandomColor()
    {
        // Each channel is its own Random.value draw; alpha is 1.
        return new Color(Random.value, Random.value, Random.value);
    }
}
