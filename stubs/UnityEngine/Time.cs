// Stand-in for the Unity engine's clock: the host advances it each frame.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }
}
