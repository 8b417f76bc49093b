/*
 * Caches Bezier curve configurations in two levels: first by a string key, then by a target Point.
 * A curve saved once can then be looked up without being rebuilt. Saves keep the first curve
 * stored for a key pair. Lookups fall back to a newly constructed config, and clear removes
 * everything.
 */
using Cocos2D;
using System.Collections.Generic;

namespace GarnoVik.Ai.TPS
{
    public class BezierCurveDb
    {
        private IDictionary<string, Dictionary<Point, CCBezierConfig>> bezierConfigs;

        public BezierCurveDb()
        {
            bezierConfigs = new Dictionary<string, Dictionary<Point, CCBezierConfig>>();
        }

        public void saveBezierConfig(string projName, Point toEnd, CCBezierConfig bezier)
        {
            Dictionary<Point, CCBezierConfig> projDb = null;

            // A curve already stored for this projName and toEnd is kept, and later saves for the
            // same pair are ignored.
            if (bezierConfigs.TryGetValue(projName, out projDb))
            {
                if (!projDb.ContainsKey(toEnd))
                {
                    projDb.Add(toEnd, bezier);
                }
            }
            else
            {
                projDb = new Dictionary<Point, CCBezierConfig>(1)
                {
                    { toEnd, bezier }
                };
                bezierConfigs.Add(projName, projDb);
            }
        }

        public CCBezierConfig getBezierConfig(string projName, Point toEnd)
        {
            CCBezierConfig bezier;
            Dictionary<Point, CCBezierConfig> projDb = null;

            if (bezierConfigs.TryGetValue(projName, out projDb))
            {
                if (projDb.TryGetValue(toEnd, out bezier))
                {
                    return bezier;
                }
            }

            // On a miss at either level the caller gets a new default-constructed config rather
            // than null.
            return new CCBezierConfig();
        }

        public IDictionary<Point, CCBezierConfig> getAllBezierConfig(string projName)
        {
            // Uses the indexer, so an unknown projName throws KeyNotFoundException instead of
            // returning an empty map.
            return bezierConfigs[projName];
        }


        public void clear()
        {
            bezierConfigs.Clear();
        }
    }
}
