// Stand-in for the Unity engine's attribute that hides a field from the editor's inspector.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute
    {
    }
}
