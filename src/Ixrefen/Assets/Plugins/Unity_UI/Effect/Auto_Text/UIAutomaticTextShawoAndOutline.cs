/*
 * A legacy UI Text that, when play starts, can fill itself from TextModel and then makes a black
 * Outline and a drop Shadow match the outline and shadow flags. For each flag, it reuses an
 * existing effect from this object or its children, or adds one, when the flag is set, and
 * destroys the effect when the flag is clear. The outline is handled first, then the shadow.
 */
using UnityEngine;
using System;

public class UIAutomaticTextShawoAndOutline : UnityEngine.UI.Text
{
    public TID autoText;

    public bool shadow;

    public bool outline;

    public float outlineFactor = 2f;

    private void Start()
    {
        if (!Application.isPlaying)
            return;

        if (this.autoText != TID.NONE)
        {
            this.text = TextModel.findByNameAndReplaceLbs(this.autoText, new System.Collections.Generic.KeyValuePair<string, string>[0]);
        }

        UnityEngine.UI.Outline outlineComponent = base.gameObject.GetComponentInChildren<UnityEngine.UI.Outline>();

        if (this.outline)
        {
            if(outlineComponent == null)
                outlineComponent = base.gameObject.AddComponent<UnityEngine.UI.Outline>();
            outlineComponent.effectColor = Color.black;
            outlineComponent.effectDistance = Vector2.one * outlineFactor;
        }
        else
        {
            if (outlineComponent != null)
            {
                Transform t = base.transform;
                string pathNode = string.Empty;
                while (t != null)
                {
                    pathNode = t.name + " / " + pathNode;
                    t = t.parent;
                }
                UnityEngine.Object.Destroy(outlineComponent);
            }
        }

        UnityEngine.UI.Shadow shadowComponent = null;

        // Outline derives from Shadow, so this array can also hold the Outline found or added
        // above; Object.Destroy is deferred to the end of the frame, so an Outline destroyed above
        // still appears here.
        UnityEngine.UI.Shadow[] shadowComponents = base.gameObject.GetComponentsInChildren<UnityEngine.UI.Shadow>();

        if (shadowComponents.Length == 1 && !(shadowComponents[0] is UnityEngine.UI.Outline))
            shadowComponent = shadowComponents[0];
        // With two or more effects only the first two are looked at: for [Outline, Shadow] index 1
        // is picked, for [Shadow, Outline] index 0, and if neither is an Outline nothing is
        // picked, so a new Shadow is added when the flag is set.
        if (shadowComponents.Length > 1)
        {
            if (shadowComponents[0] is UnityEngine.UI.Outline)
            {
                shadowComponent = shadowComponents[1];
            }
            if (shadowComponents[1] is UnityEngine.UI.Outline)
            {
                shadowComponent = shadowComponents[0];
            }
        }

        if (this.shadow)
        {
            if (shadowComponent == null)
                shadowComponent = base.gameObject.AddComponent<UnityEngine.UI.Shadow>();
            shadowComponent.effectColor = Color.black;
            // Offsets the shadow 4 units straight down.
            shadowComponent.effectDistance = Vector2.up * -4f;
        }
        else
        {
            if (shadowComponent != null && !(shadowComponent is UnityEngine.UI.Outline))
            {
                Transform t = base.transform;
                string pathNode = string.Empty;
                while (t != null)
                {
                    pathNode = t.name + " / " + pathNode;
                    t = t.parent;
                }               
                UnityEngine.Object.Destroy(shadowComponent);
            }
        }
    }
}
