// Stand-in for the Unity engine (UnityEngine.UnityException): the exception Unity and the game throw on misuse.
namespace UnityEngine
{
    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
