// Stand-in for the Unity engine's debug drawing: there is no renderer, so it draws nothing.
namespace UnityEngine
{
    public class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }
    }
}
