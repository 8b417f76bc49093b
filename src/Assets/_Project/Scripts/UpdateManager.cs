/*
 * Runs update(dt) each frame on registered entities held in a fixed array of 10000 slots.
 * Registering reuses a freed slot from the stack before appending at count. Unregistering nulls
 * the slot and pushes its index without lowering count, so Update skips nulls. compact moves
 * entities from the top into the lowest holes, so that slots 0..count-1 are filled and the free
 * stack ends empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    private BaseGameEntity[] entities;

    private Stack<short> freePos;

    private short count;

    private void Awake()
    {
        entities = new BaseGameEntity[10000];
        freePos = new Stack<short>(100);
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        // count is copied once, so any entity appended at the end during this loop first runs next
        // frame.
        short localCounter = count;
        for (int i = 0; i < localCounter; i++)
        {
            if(entities[i] != null)
            {
                entities[i].update(dt);
            }
        }
    }

    public void sheduleUpdate(BaseGameEntity entity)
    {
        entities[freePos.Count > 0 ? freePos.Pop() : count++] = entity;
    }

    public void unSheduleUpdate(BaseGameEntity  entity)
    {
        // Searches by ID from the top down and frees only the first match it finds.
        for (short indx = (short)(count - 1); indx >= 0; indx--)
        {
            if (entities[indx] != null && entity.getID() == entities[indx].getID())
            {
                freePos.Push(indx);
                entities[indx] = null;
                break;
            }
        }
    }

    public void compact()
    {
        short indx = count;
        freePos.Clear();
        while (indx-- > 0)
        {
            if (entities[indx] == null)
            {
                freePos.Push(indx);
            }
        }
        if (freePos.Count > 0)
        {
            // Example: for [A, null, B] with count 3, B moves into slot 1, the free stack empties
            // and count stays 2. If the lowest hole lies above the entity just reached, every hole
            // is at the top, so count is set just past that entity.
            while (count-- > 0)
            {
                if (entities[count] != null)
                {
                    if (freePos.Peek() > count)
                    {
                        count++;
                        break;
                    }
                    entities[freePos.Pop()] = entities[count];
                    entities[count] = null;
                    if(freePos.Count == 0)
                    {
                        break;
                    }
                }
            }
            if (count < 0)
            {
                count = 0;
            }
            freePos.Clear();
        }
    }
}
