using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This class holds references to all game entities in this application. It can
/// be used to lookup an entity based on an ID.
/// </summary>
public class EntityManager : Singleton<EntityManager>
{
    /// <summary>
    /// Separate registries keyed by getID(), one for BaseGameEntity and one for Entity. The same id
    /// can appear in both.
    /// </summary>
    Dictionary<int, BaseGameEntity> entityMap = new Dictionary<int, BaseGameEntity>();

    Dictionary<int, Entity> entityMap2 = new Dictionary<int, Entity>();

    /// <summary>
    /// Adds a reference of a newEntity
    /// </summary>
    /// <param name="newEntity">The entity that wants to be registered as entity.</param>
    public void registerEntity(BaseGameEntity newEntity)
    {
        int id = newEntity.getID();
        // The indexer overwrites an entry with the same id instead of throwing.
        entityMap[id] = newEntity;
    }

    public void registerEntity(Entity newEntity)
    {
        int id = newEntity.getID();
        entityMap2[id] = newEntity;
    }

    /// <summary>
    /// Retrieves the instance of the unit given the id
    /// 
    /// </summary>
    /// <param name="id"> The id of the unit.</param>
    /// <returns>Returns the reference of the unit with id as index.</returns>
    public BaseGameEntity getEntityFromID(int id)
    {
        BaseGameEntity entity = null;

        // Null when the id is unknown.
        entityMap.TryGetValue(id, out entity);

        return entity;
    }

    public Entity getEntityFromID2(int id)
    {
        Entity entity = null;

        entityMap2.TryGetValue(id, out entity);

        return entity;
    }

    /// <summary>
    /// Change the id of an units. Delete the pair (oldId, entity) from the 
    /// map and add a pair (newId, entity)
    /// </summary>
    /// <param name="oldId">Old id of the unit.</param>
    /// <param name="newId">New id of the unit.</param>
    /// <returns>Returns the unit in the pair (oldId, entity).</returns>
    public BaseGameEntity replaceEntityID(int oldId, int newId)
    {
        BaseGameEntity entity = null;

        // Returns null and changes nothing when oldId is unknown. Add throws ArgumentException if
        // newId is already in the map.
        if (entityMap.TryGetValue(oldId, out entity))
        {
            entityMap.Remove(oldId);
            entityMap.Add(newId, entity);
        }

        return entity;
    }

    public void removeEntity(BaseGameEntity entity)
    {
        // Removes by the entity's current id; an absent id has no effect.
        entityMap.Remove(entity.getID());
    }

    public void removeEntity(Entity entity)
    {
        entityMap2.Remove(entity.getID());
    }

    public void clear()
    {
        this.entityMap.Clear();
        this.entityMap2.Clear();
    }

    /// <summary>
    /// Logs the BaseGameEntity ids in chunks so each message stays bounded. The counter test reads
    /// the value before the decrement, so a chunk is flushed every 102 entries.
    /// </summary>
    public void printIds()
    {
        StringBuilder sb = new StringBuilder();
        int count = 100;
        foreach (int id in entityMap.Keys)
        {
            BaseGameEntity ent = entityMap[id];
            sb.AppendLine(id + " " + ent);
            if (count-- < 0)
            {
                Debug.Log(sb.ToString());
                sb.Length = 0;
                count = 100;
          
            }
        }
        Debug.Log(sb.ToString());
    }
}
