// Stand-in for the Unity engine's rendering and animation types. There is no renderer: these hold
// the state the game sets and reads, and draw nothing.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Rebind()
        {
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public void Release()
        {
        }
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material[] materials { get; set; } = new Material[0];

        /// <summary>
        /// Same array as materials here, unlike Unity, where materials gives per-renderer copies.
        /// </summary>
        public Material[] sharedMaterials
        {
            get { return this.materials; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
    }

    public class Joint : Component
    {
    }

    public class CharacterJoint : Joint
    {
    }

    /// <summary>The screen as the host sets it.</summary>
    public sealed class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; private set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }
}
