/*
 * Limits an area effect by a housing-space budget instead of a head count. Each newly seen entity
 * is stored with its squared distance to the center cell in a sorted array, nearest first, with no
 * cap on how many are stored. When the trigger raises OnRemoveTrigger, the handler unsubscribes
 * itself and walks the list from nearest. It sends the base message to each entity that is not
 * dead or disabled and whose housing space still fits in the remaining budget.
 */
using C5;
using System.Collections.Generic;
using UnityEngine;

public class AOEMaxHousingSpace : AOE
{
    private struct EntityProfile
    {
        public BattleMapGameEntity entity;
        public int tileDistTocenter;

        // Custom comparer for EntityProfile
        internal class CompareEntityProfile : IComparer<EntityProfile>
        {
            // Compare EntityProfile by sqrCentercell
            public int Compare(EntityProfile x, EntityProfile y)
            {
                // Never returns 0, so no two entries compare equal even at the same distance;
                // repeat ids are kept out by the dictionary instead.
                return x.tileDistTocenter >= y.tileDistTocenter ? 1 : -1;
            }
        }
    }

    private int maxHousingSpace;
    private int currentHousingSpace;
    private IDictionary<int, bool> entitiesTriggeredUnique;
    private Point centerCell;
    private SortedArray<EntityProfile> entitiesTriggered;

    public AOEMaxHousingSpace(BattleMapGameEntity entity, 
        GameTrigger.TriggerProfile profile,
        MessageType msg, 
        object extraInfo, 
        Point centerCell, 
        int maxHousingSpace):base(entity, profile,msg,extraInfo)
    {
        this.centerCell = centerCell;
        this.maxHousingSpace = maxHousingSpace;
        this.entitiesTriggered = new SortedArray<EntityProfile>(maxHousingSpace, new EntityProfile.CompareEntityProfile());
        this.entitiesTriggeredUnique = new Dictionary<int, bool>(maxHousingSpace);
        gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;
    }

    protected override void onTriggerHandler(BattleMapGameEntity entity)
    {
       int id = entity.getID();

       if (!this.entitiesTriggeredUnique.ContainsKey(id))
        {
            insertEntityFromCenter(entity);
            this.entitiesTriggeredUnique.Add(id, true);
        }
    }

    private void onRemoveTriggerHandler()
    {
        // Unsubscribing first means a later removal event does not dispatch a second time.
        gameTrigger.OnRemoveTrigger -= onRemoveTriggerHandler;
        int maxCount = this.entitiesTriggered.Count;
        // The loop stops once the budget reaches 0; maxHousingSpace itself is spent here, so the
        // budget serves a single pass.
        for (int i = 0; i < maxCount && maxHousingSpace > 0; i++)
        {
            BattleMapGameEntity entity = this.entitiesTriggered[i].entity;
            if (entity == null)
            {
                Debug.Log("NULL UNIT FOUND " + entity + " from " + this);
            }
            if (!entity.isDead() && !entity.isDisabled())
            {
                int entityHS = entity.getCommonModel().getHousingSpace();
                // An entity that does not fit is skipped, but smaller, farther ones may still fit:
                // with a budget of 10 and sizes 6, 5, 4 from nearest, 6 is hit, 5 skipped, then 4
                // is hit.
                if (maxHousingSpace - entityHS >= 0)
                {
                    maxHousingSpace -= entityHS;
                    base.onTriggerHandler(entity);
                }
            }
        }
    }

    private void insertEntityFromCenter(BattleMapGameEntity entity)
    {
        int sqrCenterCell = centerCell.distSq(entity.cell);
        this.entitiesTriggered.Add(createEntityProfile(entity, sqrCenterCell));
    }


    private EntityProfile createEntityProfile(BattleMapGameEntity entity, int tileDistFromCenter)
    {
        return new EntityProfile
        {
            entity = entity,
            tileDistTocenter = tileDistFromCenter
        };
    }

}
