// Stand-in for the Unity engine's Camera and Light: they render nothing. Camera.main is the first enabled
// camera of the scene tagged MainCamera, as in Unity.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.Live())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && go.activeInHierarchy && camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
    }
}
