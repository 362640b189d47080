// Stand-in for the Unity engine's GUI event: the host sets the current one; there is none outside
// a GUI event.
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }

        public KeyCode keyCode { get; set; }
    }
}
