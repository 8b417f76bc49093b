/*
 * Keeps unit animations keyed by name and facing and plays them at a fixed 15 frames a second.
 * Only the non-west facings are looked up: a west-side request uses its east mirror and flips the
 * sprite. setAnim stores the requested name and facing before the lookup, and the one-argument and
 * facing-only overloads reuse them. The class also reports animation lengths for timing and sets
 * the renderer's sorting order from the unit's cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitAnimatorSystem : AnimatorSystem
{
    private const float FRAME_DELAY = 1f / 15f;

    public string animName;
    private Utils.Orientation orientation = Utils.Orientation.Or_E;

    public UnitAnimatorSystem(Transform spriteTransform)
        : base(spriteTransform)
    {
    }

    public bool loadAnimation(string exportName, string animName, Utils.Orientation orientation, SpriteInfo spInfo, int numOrientations)
    {
        // Facings whose enum value is at or above numOrientations are not loaded.
        if ((int)orientation >= numOrientations)
        {
            return false;
        }
        // Only "die" plays once and then holds its last frame (restore -1); every other animation
        // loops.
        int loops = animName == "die" ? 1 : 0;
        Animation anim = createAnimation(exportName, spInfo, FRAME_DELAY, loops, -1);
        if (anim == null)
        {
            return false;
        }
        animations[key(animName, orientation)] = anim;
        return true;
    }

    public void setActionFrames(string animName, Utils.Orientation orientation, int frame, IList<Action> frameActions)
    {
        Animation anim;
        if (animations.TryGetValue(key(animName, orientation), out anim))
        {
            addActionFrames(anim, frame, frameActions);
        }
    }

    public void setAnim(string name)
    {
        setAnim(name, orientation, 0);
    }

    public void setAnim(Utils.Orientation or, int mode)
    {
        setAnim(animName, or, mode);
    }

    // mode 0 keeps the running time when the animation does not change, mode 1 always restarts it.
    public void setAnim(string name, Utils.Orientation or, int mode = 0)
    {
        // Stored even when the lookup below fails, so a later facing-only call tries that name
        // again.
        animName = name;
        orientation = or;
        if (name == null)
        {
            return;
        }

        bool flip;
        Animation anim;
        if (!animations.TryGetValue(key(name, loadedOrientation(or, out flip)), out anim))
        {
            return;
        }
        if (spRenderer != null)
        {
            // The flip is applied only when an animation was found.
            spRenderer.flipX = flip;
        }
        playAnimation(anim, mode == 1);
    }

    public float getAnimDurationSec(string name, Utils.Orientation or)
    {
        bool flip;
        Animation anim;
        return animations.TryGetValue(key(name, loadedOrientation(or, out flip)), out anim) ? anim.duration : 0f;
    }

    public float getAnimDurationUntilFrame(short frame, string name, Utils.Orientation or)
    {
        bool flip;
        Animation anim;
        // Time from the start to the given frame: frame 6 at 1/15 s is 0.4 s; 0 when the animation
        // is missing.
        return animations.TryGetValue(key(name, loadedOrientation(or, out flip)), out anim) ? frame * anim.delayPerUnit : 0f;
    }

    public void updateSortingOrder()
    {
        Unit unit = owner as Unit;
        if (spRenderer != null && unit != null)
        {
            spRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(unit.cell, 160);
        }
    }

    // West-facing animations are the east-facing ones mirrored.
    private static Utils.Orientation loadedOrientation(Utils.Orientation or, out bool flip)
    {
        flip = true;
        switch (or)
        {
            case Utils.Orientation.Or_W:
                return Utils.Orientation.Or_E;
            case Utils.Orientation.Or_NW:
                return Utils.Orientation.Or_NE;
            case Utils.Orientation.Or_SW:
                return Utils.Orientation.Or_SE;
            default:
                flip = false;
                return or;
        }
    }

    private static string key(string name, Utils.Orientation or)
    {
        // "walk" with an orientation whose value is 2 gives "walk_2".
        return name + "_" + (int)or;
    }
}
