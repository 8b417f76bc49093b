/*
 * Holds a GUIStyle field and a shared vertical position that grows by 20 each time a Label wakes,
 * so three labels take it from 100 to 160. defaultGUIStyle builds a 15-point, normal, white style.
 */
using UnityEngine;
using GarnoVik;
using TMPro;
using Cocos2D;

public class Label : MonoBehaviour
{
    public static float COMMON_POS_Y = 100;
    public GUIStyle guiStyle;

    void Awake()
    {
        COMMON_POS_Y += 20;
    }

    public void setProperties(int fontSize, FontStyle fontStyle, Color color, Rect bounds)
    {

    }

    private GUIStyle defaultGUIStyle()
    {
        return new GUIStyle()
        {
            fontSize = 15,
            fontStyle = FontStyle.Normal,
            normal = { textColor = Color.white }
        };
    }

    public void setText(string text)
    {
    }
}
