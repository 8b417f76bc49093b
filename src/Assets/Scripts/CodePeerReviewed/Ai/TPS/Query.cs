// Game class (tactical position system): a named query's generation, condition and weight values, and who asks about whom.
using System;
using System.Collections.Generic;

namespace GarnoVik.Ai.TPS
{
    /// <summary>
    /// Parameters for one query. The requester and target stay null until set, and values go into
    /// one of three dictionaries by their type.
    /// </summary>
    public class Query
    {
        public int queryId;
        public string name;
        public BattleMapGameEntity entityRequester;
        public BattleMapGameEntity entityTarget;
        public IDictionary<string, float> genericFloatDic = new Dictionary<string, float>();
        public IDictionary<string, bool> genericBoolDic = new Dictionary<string, bool>();
        public IDictionary<string, Int16> genericShortDic = new Dictionary<string, Int16>();

        public Query(int queryId, string name)
        {
            this.queryId = queryId;
            this.name = name;
        }

        public void addKeyValuePair(string key, float value)
        {
            // Assigning replaces an existing value, so a key can be set again; each type has its
            // own dictionary, so one key can hold a float, a short and a bool at the same time.
            genericFloatDic[key] = value;
        }

        public void addKeyValuePair(string key, short value)
        {
            genericShortDic[key] = value;
        }

        public void addKeyValuePair(string key, bool value)
        {
            genericBoolDic[key] = value;
        }
    }
}
