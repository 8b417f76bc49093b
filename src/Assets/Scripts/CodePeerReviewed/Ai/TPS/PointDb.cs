// Game class (tactical position system): the normalized spots per (owner size, range, target size) and each entity's spot states.
using System.Collections.Generic;

namespace GarnoVik.Ai.TPS
{
    /// <summary>
    /// Two stores: normalized spot lists keyed by owner size, range and target size, and per-entity
    /// spot states keyed by entity ID, then by normalized index. The state getters create missing
    /// entries instead of returning null.
    /// </summary>
    public class PointDb
    {
        private Dictionary<long, List<PointMetadata>> normalizedPoints = new Dictionary<long, List<PointMetadata>>();
        private Dictionary<int, Dictionary<int, PointProperties>> pointStates = new Dictionary<int, Dictionary<int, PointProperties>>();

        private static long key(int ownerSize, int range, int targetSize)
        {
            // Packs the three values into one long: ownerSize from bit 40 up, range in bits 20 to
            // 39 and targetSize in bits 0 to 19, so (1, 2, 3) gives 2^40 + 2 * 2^20 + 3. Range and
            // target size keep only their low 20 bits.
            return ((long)ownerSize << 40) | ((long)(range & 0xFFFFF) << 20) | (long)(targetSize & 0xFFFFF);
        }

        public void saveNormalizedPointMTDs(int ownerSize, int range, int targetSize, List<PointMetadata> points)
        {
            // Replaces any list already stored under the key; the list passed in is the one kept.
            normalizedPoints[key(ownerSize, range, targetSize)] = points;
        }

        public bool areNormalizedPointMTDsLoaded(int ownerSize, int range, int targetSize)
        {
            return normalizedPoints.ContainsKey(key(ownerSize, range, targetSize));
        }

        public List<PointMetadata> retrieveNormalizedPointMTDs(int ownerSize, int range, int targetSize)
        {
            List<PointMetadata> points;
            // A missing key yields a new empty list, which is not stored.
            return normalizedPoints.TryGetValue(key(ownerSize, range, targetSize), out points) ? points : new List<PointMetadata>();
        }

        // Adds an (empty) state for each spot of the entity; resetStates also empties the states it already had.
        public void createStatesForEntity(bool isBuilding, int entityId, List<PointMetadata> points, bool resetStates)
        {
            Dictionary<int, PointProperties> states;
            if (!pointStates.TryGetValue(entityId, out states))
            {
                states = new Dictionary<int, PointProperties>();
                pointStates[entityId] = states;
            }
            for (int i = 0; i < points.Count; i++)
            {
                int indx = points[i].normalizedIndx;
                // Indices that are in the entity's states but not in points are left untouched.
                if (resetStates || !states.ContainsKey(indx))
                {
                    states[indx] = new PointProperties();
                }
            }
        }

        public Dictionary<int, PointProperties> getPointProperties(int entityId)
        {
            Dictionary<int, PointProperties> states;
            if (!pointStates.TryGetValue(entityId, out states))
            {
                // Asking creates and stores an empty map, so the entity has an entry from then on.
                states = new Dictionary<int, PointProperties>();
                pointStates[entityId] = states;
            }
            return states;
        }

        public PointProperties getPointProperties(int entityId, int normalizedIndx)
        {
            Dictionary<int, PointProperties> states = getPointProperties(entityId);
            PointProperties properties;
            if (!states.TryGetValue(normalizedIndx, out properties))
            {
                properties = new PointProperties();
                states[normalizedIndx] = properties;
            }
            return properties;
        }

        public void setPointState(int entityId, int normalizedIndx, byte state)
        {
            // The spot's properties are created first if missing, so setting a state works for an
            // unknown entity or index.
            getPointProperties(entityId, normalizedIndx).state = state;
        }

        public void clear()
        {
            // Empties both stores, including every entity's states.
            normalizedPoints.Clear();
            pointStates.Clear();
        }
    }
}
