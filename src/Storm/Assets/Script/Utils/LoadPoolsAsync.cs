/*
 * Warms up prefab pools in the background by priority. addPool queues a pool with its start-object
 * count and priority in a C5 interval heap. loadPools waits, then adds one object per frame to the
 * highest-priority pool until that pool is full or its count runs out, and removes it from the
 * queue. When the queue empties it destroys its own GameObject. Awake also subscribes to the
 * StartGameFlow task counter and drops the subscription once all tasks are done.
 */
using System.Collections;
using System.Collections.Generic;
using C5;
using GarnoVik.Loading;
using UnityEngine;

public class LoadPoolsAsync : Singleton<LoadPoolsAsync>
{
    public class PoolPriority
    {
        public PrefabPool prefPool;
        public int priority;
        public int numStartObj;

        public PoolPriority(PrefabPool pool, int numStartObj, int priority)
        {
            this.prefPool = pool;
            this.numStartObj = numStartObj;
            this.priority = priority;
        }
    }

    class ComparePoolPriority : IComparer<PoolPriority>
    {
        public int Compare(PoolPriority x, PoolPriority y) {
            // Never returns 0: x ranks above y when its priority is equal or higher, and FindMax
            // takes the highest.
            return (x.priority >= y.priority) ? 1 : -1;
        }
    }

    IPriorityQueue<PoolPriority> priorityQ;

    // Use this for initialization
    void Awake()
    {
        priorityQ = new IntervalHeap<PoolPriority>(15, new ComparePoolPriority());

        StartGameFlow.Instance.OnTaskCountChanged += onTaskCountChanged;
    }

    void onTaskCountChanged(short tasksDone, short tasksTodo)
    {
        if(tasksDone == tasksTodo)
        {
            // All tasks were completed.
            StartGameFlow.Instance.OnTaskCountChanged -= onTaskCountChanged;
        }
    }

    public void addPool(PrefabPool prefPool, int numStartObjs, int priority)
    {
        priorityQ.Add(new PoolPriority(prefPool, numStartObjs, priority));
    }

    IEnumerator loadPools(float waitSec)
    {
        yield return new WaitForSeconds(waitSec);
        while(priorityQ.Count > 0)
        {
            PoolPriority pp = priorityQ.FindMax();
            if (!pp.prefPool.isFull())
            {
                // Post-decrement: a count of 3 adds one object and leaves 2; the count is reduced
                // only while the pool is not full.
                if (pp.numStartObj-- > 0)
                {
                    pp.prefPool.add(1);
                }
            }
            // A pool leaves the queue once it is full or its start count is spent, and then the
            // next-highest pool is served.
            if (pp.prefPool.isFull() || pp.numStartObj <= 0)
            {
                priorityQ.DeleteMax();
                if (priorityQ.Count == 0)
                {
                    Destroy(gameObject);
                }
            }
            // Yields after each step, so at most one object is created per frame.
            yield return null;
        }
    }
}
