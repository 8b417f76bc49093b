/*
 * Keeps one registration list per kind of battle object and runs them on each update(dt) in the
 * order entities, steerings, sensors, targetings, animations. Entities join through register and
 * unRegister. The other four lists are handed out through the get…BBU accessors so subsystems can
 * add themselves. Sensors and targetings run only while their allowUpdate flag is set, and they
 * take no time step. clear empties all five lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Updates every battle entity and entity subsystem once per battle frame, in a fixed order.
public class BattleBatchUpdate : MonoBehaviour
{
    public class Batch<T> where T : class
    {
        private readonly List<T> items = new List<T>();
        private readonly List<T> running = new List<T>();

        public void register(T item)
        {
            // Duplicate registration is ignored, so an item runs at most once per pass. Contains
            // and Remove are linear in the list size.
            if (!items.Contains(item))
            {
                items.Add(item);
            }
        }

        public void unRegister(T item)
        {
            items.Remove(item);
        }

        public int count()
        {
            return items.Count;
        }

        public void clear()
        {
            items.Clear();
        }

        // Items may unregister themselves or others while the batch runs.
        public void forEach(Action<T> action)
        {
            // The pass iterates a snapshot of the items. An item unregistered earlier in the same
            // pass fails the Contains check and is skipped. An item registered during the pass
            // only runs from the next pass on.
            running.Clear();
            running.AddRange(items);
            for (int i = 0; i < running.Count; i++)
            {
                if (items.Contains(running[i]))
                {
                    action(running[i]);
                }
            }
            // Emptying the snapshot afterwards keeps it from holding references to removed items
            // between passes.
            running.Clear();
        }
    }

    public class AnimationBatch : Batch<AnimatorSystem>
    {
        public void resetAnimatorsTime()
        {
            // Puts every registered animator back to the start of its current state.
            forEach(a => a.setStateTime(0f));
        }
    }

    private readonly Batch<BaseGameEntity> entities = new Batch<BaseGameEntity>();
    private readonly Batch<SteeringBehavior2> steerings = new Batch<SteeringBehavior2>();
    private readonly Batch<SensorMemory> sensors = new Batch<SensorMemory>();
    private readonly Batch<TargetingSystem> targetings = new Batch<TargetingSystem>();
    private readonly AnimationBatch animations = new AnimationBatch();

    /// <summary>
    /// dt is stored before the passes run, so the delegates built once in the constructor read the
    /// current step without creating new delegates each frame.
    /// </summary>
    private float dt;
    private Action<BaseGameEntity> updateEntity;
    private Action<SteeringBehavior2> updateSteering;
    private Action<SensorMemory> updateSensor;
    private Action<TargetingSystem> updateTargeting;
    private Action<AnimatorSystem> updateAnimation;

    public BattleBatchUpdate()
    {
        updateEntity = e => e.update(dt);
        updateSteering = s => s.update(dt);
        updateSensor = s => { if (s.allowUpdate) s.update(); };
        updateTargeting = t => { if (t.allowUpdate) t.update(); };
        updateAnimation = a => a.update(dt);
    }

    public void register(BaseGameEntity entity)
    {
        entities.register(entity);
    }

    public void unRegister(BaseGameEntity entity)
    {
        entities.unRegister(entity);
    }

    public Batch<SteeringBehavior2> getSteeringBBU()
    {
        return steerings;
    }

    public Batch<SensorMemory> getSensorBBU()
    {
        return sensors;
    }

    public Batch<TargetingSystem> getTargetingBBU()
    {
        return targetings;
    }

    public AnimationBatch getAnimationBBU()
    {
        return animations;
    }

    public void update(float dt)
    {
        this.dt = dt;
        entities.forEach(updateEntity);
        steerings.forEach(updateSteering);
        sensors.forEach(updateSensor);
        targetings.forEach(updateTargeting);
        animations.forEach(updateAnimation);
    }

    public void clear()
    {
        entities.clear();
        steerings.clear();
        sensors.clear();
        targetings.clear();
        animations.clear();
    }
}
