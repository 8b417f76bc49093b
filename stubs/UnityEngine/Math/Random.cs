// Stand-in for the Unity engine (UnityEngine.Random): one seedable static generator backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();
        private static int _seed;

        public static void InitState(int seed)
        {
            _seed = seed;
            // System.Random is used here, so a given seed produces a different sequence from
            // Unity's own generator seeded with the same value.
            _generator = new System.Random(seed);
        }

        public static int seed
        {
            get => _seed;
            set => InitState(value);
        }

        /// <summary>
        /// NextDouble never returns 1, so this stays below 1f, whereas Unity's Random.value can
        /// return both 0 and 1.
        /// </summary>
        public static float value => (float)_generator.NextDouble();

        // Float range: both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            double t = _generator.Next(0, 16777217) / 16777216.0;
            return (float)(minInclusive + (maxInclusive - minInclusive) * t);
        }

        // Int range: max exclusive; when max <= min, min is returned as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return _generator.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _generator.NextDouble() * System.Math.PI * 2.0;
                double r = System.Math.Sqrt(_generator.NextDouble());
                return new Vector2((float)(System.Math.Cos(angle) * r), (float)(System.Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _generator.NextDouble() * 2.0 - 1.0;
                double angle = _generator.NextDouble() * System.Math.PI * 2.0;
                double r = System.Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(System.Math.Cos(angle) * r), (float)(System.Math.Sin(angle) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)System.Math.Pow(_generator.NextDouble(), 1.0 / 3.0);
    }
}
