// Game class (tactical position system): the queries by id and by name; init() makes each unit's range-spot queries.
using System.Collections.Generic;

namespace GarnoVik.Ai.TPS
{
    public class QueryLibrary
    {
        public IDictionary<int, Query> queriesById = new Dictionary<int, Query>();
        public IDictionary<string, Query> queriesByName = new Dictionary<string, Query>();
        private int nextId = 1;

        public Query createQuery(string name)
        {
            Query query;
            if (queriesByName.TryGetValue(name, out query))
            {
                return query;
            }
            query = new Query(nextId++, name);
            queriesById[query.queryId] = query;
            queriesByName[name] = query;
            return query;
        }

        // For every unit: the spots at its attack range around a target, free for it, nearest first; on all sides or on some.
        public void init()
        {
            foreach (UnitModel model in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
            {
                addRangeSpotsQuery(QueryNames.constructQueryOfEntity(model.Name, QueryNames.RANGE_SPOTS_OF_TARGET), model.AttackRange);
                addRangeSpotsQuery(QueryNames.constructQueryOfEntity(model.Name, QueryNames.RANGE_SIDE_SPOTS_OF_TARGET), model.AttackRange);
            }
        }

        private void addRangeSpotsQuery(string name, int attackRange)
        {
            Query query = createQuery(name);
            query.addKeyValuePair("attack_range_spots_from_attentionTarget", (float)attackRange);
            query.addKeyValuePair("empty_for_puppet", true);
            query.addKeyValuePair("sides_from_attentionTarget", (short)Side.all_sides);
            query.addKeyValuePair("distance_from_puppet", -1f);
        }

        public void clear()
        {
            queriesById.Clear();
            queriesByName.Clear();
            nextId = 1;
        }
    }
}
