/*
 * Limits an area effect to at most maxCount entities, chosen as the ones nearest a given center
 * cell. The first hit of each entity is recorded by id, and the entity's squared cell distance to
 * the center goes into a sorted array ordered nearest first. Nothing is dispatched while the
 * trigger is active. When the trigger raises OnRemoveTrigger, the base handler sends the message
 * to every entity still kept.
 */
using C5;
using System.Collections.Generic;

public class AOEMaxCount: AOE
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
                int rtnVal = 0;
                // Orders by squared distance ascending and breaks ties by entity id, so two
                // entities at equal distance stay distinct entries; distances 4 and 4 with ids 7
                // and 3 put id 3 first.
                if (x.tileDistTocenter > y.tileDistTocenter)
                {
                    rtnVal = 1;
                }
                else if (x.tileDistTocenter < y.tileDistTocenter)
                {
                    rtnVal = -1;
                }
                else
                {
                    rtnVal = x.entity.getID().CompareTo(y.entity.getID());
                }
                return rtnVal;
            }
        }

    }

    private int maxCount;
    private IDictionary<int, bool> entitiesTriggeredUnique;
    private Point centerCell;
    private SortedArray<EntityProfile> entitiesTriggered;

    public AOEMaxCount(BattleMapGameEntity entity, 
        GameTrigger.TriggerProfile profile, 
        MessageType msg, 
        object extraInfo,
        Point centerCell,
        int maxCount):base(entity, profile, msg,extraInfo)
    {
        this.centerCell = centerCell;
        this.maxCount = maxCount;
        // maxCount is given as the initial capacity; the limit itself is applied in
        // insertEntityFromCenter.
        this.entitiesTriggered = new SortedArray<EntityProfile>(maxCount, new EntityProfile.CompareEntityProfile());
        this.entitiesTriggeredUnique = new Dictionary<int, bool>(maxCount);
        gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;
    }

    protected override void onTriggerHandler(BattleMapGameEntity entity)
    {
        int id = entity.getID();
        // An entity is marked as seen even when it was too far to be kept, so later reports of the
        // same id are ignored.
        if (!entitiesTriggeredUnique.ContainsKey(id))
        {
            insertEntityFromCenter(entity);
            entitiesTriggeredUnique.Add(id, true);
        }
    }

    private void onRemoveTriggerHandler()
    {
        int maxCount = this.entitiesTriggered.Count;
        // Walks from the last index down to zero, so the farthest kept entity is messaged first
        // and the nearest last.
        while (maxCount-- > 0)
        {
            base.onTriggerHandler(this.entitiesTriggered[maxCount].entity);
        }
    }


    private void insertEntityFromCenter(BattleMapGameEntity entity)
    {
        // Squared distance keeps the same ordering as real distance without a square root; an
        // offset of (3,4) gives 25.
        int sqrCenterCell = centerCell.distSq(entity.cell);
        
        // If list is full [should never be greater than maxCount]
        if (this.entitiesTriggered.Count == maxCount)
        {
            // and new entity is closer
            if (this.entitiesTriggered[maxCount - 1].tileDistTocenter > sqrCenterCell)
            {
                // Remove since it's the farthest entity
                this.entitiesTriggered.RemoveAt(maxCount - 1);
                // Add new entity which is closer
                this.entitiesTriggered.Add(createEntityProfile(entity, sqrCenterCell));
            }
        }
        else
        {
            this.entitiesTriggered.Add(createEntityProfile(entity, sqrCenterCell));
        }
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
