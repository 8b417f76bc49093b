/*
 * Keeps building animations by name and plays them by name. loadAnimation builds an animation from
 * the atlas with the given timing and replaces any earlier one under that name; a negative loop
 * count becomes 0, which loops forever. setAnim ignores a null or unknown name, leaving the
 * current animation and animName unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingAnimatorSystem : AnimatorSystem
{
    public string animName;

    public BuildingAnimatorSystem(Transform spriteTransform)
        : base(spriteTransform)
    {
    }

    public bool loadAnimation(string exportName, string animName, SpriteInfo spInfo, float delayPerUnit, short loops, short restoreOriginalFrame)
    {
        Animation anim = createAnimation(exportName, spInfo, delayPerUnit, loops < 0 ? 0 : loops, restoreOriginalFrame);
        if (anim == null)
        {
            return false;
        }
        animations[animName] = anim;
        return true;
    }

    public void setActionFrames(string animName, int frame, IList<Action> frameActions)
    {
        Animation anim;
        if (animations.TryGetValue(animName, out anim))
        {
            addActionFrames(anim, frame, frameActions);
        }
    }

    // mode 0 keeps the running time when the animation does not change, mode 1 always restarts it.
    public void setAnim(string name, int mode = 0)
    {
        Animation anim;
        if (name != null && animations.TryGetValue(name, out anim))
        {
            animName = name;
            playAnimation(anim, mode == 1);
        }
    }
}
