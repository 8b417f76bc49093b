// Stand-in for the Unity engine: namespaces the game imports without using members (UnityEngine.Assertions, .Rendering, .iOS).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Always throws on failure; Unity's asserts depend on UNITY_ASSERTIONS and may only log.
        /// </summary>
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException("Assertion failed. " + message);
            }
        }
    }

    public class AssertionException : System.Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        public static string vendorIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
