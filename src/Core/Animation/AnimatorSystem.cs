/*
 * Plays frame-by-frame sprite animations on one SpriteRenderer and layers timed visual actions
 * over them. Subclasses build Animation records from sprites matched by name prefix and start them
 * through playAnimation. Each update first advances the jump and heal actions, then adds scaled
 * time to stateTime and maps it to a frame with frameAt. showFrame changes the sprite and runs
 * that frame's callbacks only when the frame index changes. scheduleUpdate registers the object
 * with the battle batch updater; finalize unregisters it and clears the actions and their tint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AnimatorSystem
{
    /// <summary>
    /// The bits combine, so a unit can rage and heal at once; each bit is added and cleared on its
    /// own.
    /// </summary>
    [Flags]
    public enum ActionFlags
    {
        None = 0,
        Jump = 1,
        Heal = 2,
        Rage = 4
    }

    /// <summary>
    /// loops 0 repeats forever, while a positive count of passes makes frameAt hold one frame
    /// afterwards. restoreOriginalFrame below zero holds the last frame; otherwise it picks the
    /// frame to hold. actionFrames maps frame indexes to callbacks.
    /// </summary>
    protected class Animation
    {
        public Sprite[] frames;
        public float delayPerUnit;
        public int loops;
        public int restoreOriginalFrame;
        public IDictionary<int, IList<Action>> actionFrames = new Dictionary<int, IList<Action>>();

        /// <summary>
        /// Length of one pass: 12 frames at 1/15 s each last 0.8 s.
        /// </summary>
        public float duration { get { return frames.Length * delayPerUnit; } }
    }

    private const float JUMP_HEIGHT = 0.5f;
    /// <summary>
    /// The tints multiply into the base color, so heal during rage shows the product of both.
    /// </summary>
    private static readonly Color HEAL_COLOR = new Color(0.6f, 1f, 0.6f, 1f);
    private static readonly Color RAGE_COLOR = new Color(1f, 0.5f, 0.5f, 1f);

    protected IDictionary<string, Animation> animations = new Dictionary<string, Animation>();
    protected Animation curAnim;
    protected Transform spriteTransform;
    protected SpriteRenderer spRenderer;
    protected Component owner;

    protected float stateTime;
    protected float speed = 1f;
    protected bool allowUpdate = true;
    /// <summary>
    /// -1 means no frame is shown, so the next showFrame always draws.
    /// </summary>
    protected int curFrame = -1;

    private ActionFlags actions;
    private float jumpTime, jumpDuration, healTime;
    /// <summary>
    /// The jump offsets the sprite from this rest position and returns it there.
    /// </summary>
    private Vector3 spriteRestPos;
    private Color baseColor = Color.white;

    public AnimatorSystem(Transform spriteTransform)
    {
        setTransform(spriteTransform);
    }

    public void setTransform(Transform t)
    {
        spriteTransform = t;
        // A null transform leaves the renderer null, so sprites and tints are then skipped.
        spRenderer = t != null ? t.GetComponent<SpriteRenderer>() : null;
        if (t != null)
        {
            spriteRestPos = t.localPosition;
        }
    }

    public virtual void init(Component owner)
    {
        this.owner = owner;
        animations.Clear();
        curAnim = null;
        curFrame = -1;
        stateTime = 0f;
        speed = 1f;
        allowUpdate = true;
        actions = ActionFlags.None;
    }

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().register(this);
    }

    public virtual void finalize()
    {
        // Checked for null so that finalize still clears the actions when there is no batch
        // updater.
        if (Singleton<BattleBatchUpdate>.Instance != null)
        {
            Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().unRegister(this);
        }
        actions = ActionFlags.None;
        // Restores the plain base color on the renderer.
        applyActionLook();
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
    }

    public void setAllowUpdate(bool allow)
    {
        allowUpdate = allow;
    }

    public void setStateTime(float time)
    {
        stateTime = time;
    }

    public void rndStartStateTime(float maxTime = 1f)
    {
        // The start offset is drawn between 0 and the smaller of maxTime and one pass, which puts
        // objects started together on different frames.
        stateTime = UnityEngine.Random.Range(0f, curAnim != null ? Mathf.Min(maxTime, curAnim.duration) : maxTime);
    }

    public int getCurFrameNumber()
    {
        return curFrame;
    }

    public void setColor(Color color)
    {
        baseColor = color;
        applyActionLook();
    }

    public void addAction(ActionFlags flag, float duration = 0f)
    {
        // Adding a jump restarts its clock, and adding a heal resets its remaining time; rage has
        // no timer and lasts until finishAction.
        actions |= flag;
        if (flag == ActionFlags.Jump)
        {
            jumpTime = 0f;
            jumpDuration = duration;
        }
        else if (flag == ActionFlags.Heal)
        {
            healTime = duration;
        }
        applyActionLook();
    }

    public void finishAction(ActionFlags flag)
    {
        actions &= ~flag;
        applyActionLook();
    }

    public void update(float dt)
    {
        updateActions(dt);

        // Actions keep advancing while frame updates are paused or no animation is set.
        if (!allowUpdate || curAnim == null || curAnim.frames.Length == 0)
        {
            return;
        }

        // A speed of 2 plays twice as fast: 0.05 s of dt adds 0.1 s.
        stateTime += dt * speed;
        showFrame(frameAt(curAnim, stateTime));
    }

    public void updateNow()
    {
        if (curAnim != null && curAnim.frames.Length > 0)
        {
            // Forgetting the shown frame makes showFrame redraw and rerun that frame's callbacks
            // even when the index is the same.
            curFrame = -1;
            showFrame(frameAt(curAnim, stateTime));
        }
    }

    protected void playAnimation(Animation anim, bool restart)
    {
        // Asking again for the running animation without restart keeps its time.
        if (anim == curAnim && !restart)
        {
            return;
        }
        curAnim = anim;
        stateTime = 0f;
        curFrame = -1;
        updateNow();
    }

    protected int frameAt(Animation anim, float time)
    {
        int n = anim.frames.Length;
        // Example with 10 frames of 0.1 s: time 2.35 gives 23. With loops 2 that is past 20, so it
        // holds restoreOriginalFrame % 10, or frame 9 when that value is negative. With loops 0 it
        // shows 23 % 10 = 3.
        int frame = (int)(time / anim.delayPerUnit);
        if (anim.loops > 0 && frame >= n * anim.loops)
        {
            return anim.restoreOriginalFrame >= 0 ? anim.restoreOriginalFrame % n : n - 1;
        }
        return frame % n;
    }

    protected virtual void showFrame(int frame)
    {
        // Callbacks fire once per frame change. A frame skipped by a large dt runs none of its
        // callbacks.
        if (frame == curFrame)
        {
            return;
        }
        curFrame = frame;
        if (spRenderer != null)
        {
            spRenderer.sprite = curAnim.frames[frame];
        }

        IList<Action> frameActions;
        if (curAnim.actionFrames.TryGetValue(frame, out frameActions))
        {
            for (int i = 0; i < frameActions.Count; i++)
            {
                frameActions[i]();
            }
        }
    }

    protected Animation createAnimation(string exportName, SpriteInfo spInfo, float delayPerUnit, int loops, int restoreOriginalFrame)
    {
        List<Sprite> frames = new List<Sprite>();
        // Every sprite whose name starts with exportName becomes a frame. A prefix also matches
        // longer names that begin with it. Frames are sorted in ordinal name order, so walk_10
        // sorts before walk_9.
        Sprite[] atlas = Resources.LoadAll<Sprite>(spInfo.fileName);
        for (int i = 0; i < atlas.Length; i++)
        {
            if (atlas[i].name.StartsWith(exportName, StringComparison.Ordinal))
            {
                frames.Add(atlas[i]);
            }
        }
        if (frames.Count == 0)
        {
            // Null when nothing matched; the subclasses' loaders then return false.
            return null;
        }
        frames.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

        Animation anim = new Animation();
        anim.frames = frames.ToArray();
        anim.delayPerUnit = delayPerUnit;
        anim.loops = loops;
        anim.restoreOriginalFrame = restoreOriginalFrame;
        return anim;
    }

    protected static void addActionFrames(Animation anim, int frame, IList<Action> frameActions)
    {
        IList<Action> list;
        // Callbacks add up: a second call for the same frame appends its actions after the first.
        if (!anim.actionFrames.TryGetValue(frame, out list))
        {
            list = new List<Action>();
            anim.actionFrames.Add(frame, list);
        }
        for (int i = 0; i < frameActions.Count; i++)
        {
            list.Add(frameActions[i]);
        }
    }

    private void updateActions(float dt)
    {
        if ((actions & ActionFlags.Jump) != 0 && spriteTransform != null)
        {
            jumpTime += dt;
            // A zero duration ends the jump on its first update. At t 0.5 the offset is
            // 4·0.5·0.5·0.5 = 0.5, the full JUMP_HEIGHT at the arc's peak.
            float t = jumpDuration > 0f ? Mathf.Clamp01(jumpTime / jumpDuration) : 1f;
            spriteTransform.localPosition = spriteRestPos + new Vector3(0f, 4f * JUMP_HEIGHT * t * (1f - t), 0f);
            if (t >= 1f)
            {
                finishAction(ActionFlags.Jump);
                // Set exactly to the rest position once the arc ends.
                spriteTransform.localPosition = spriteRestPos;
            }
        }
        if ((actions & ActionFlags.Heal) != 0)
        {
            // A heal of duration 0 ends on the next update.
            healTime -= dt;
            if (healTime <= 0f)
            {
                finishAction(ActionFlags.Heal);
            }
        }
    }

    private void applyActionLook()
    {
        if (spRenderer == null)
        {
            return;
        }
        // Rebuilt from baseColor each time, so ending an action removes its tint exactly.
        Color color = baseColor;
        if ((actions & ActionFlags.Rage) != 0)
        {
            color *= RAGE_COLOR;
        }
        if ((actions & ActionFlags.Heal) != 0)
        {
            color *= HEAL_COLOR;
        }
        spRenderer.color = color;
    }
}
