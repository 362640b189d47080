// The host's part of the Unity stand-in: what the engine does around the game's code. The example
// and the tests call it to run frames (advance Time, then call Update on each enabled behaviour of
// an active object) and to clear the scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            BeginFrame?.Invoke();
            foreach (GameObject go in GameObject.Live())
            {
                foreach (Component c in new List<Component>(go.components))
                {
                    if (c is MonoBehaviour b && b.enabled && go.activeInHierarchy && !b.destroyed)
                        SendMessage(b, "Update");
                }
            }
        }

        public static void RunFrames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++)
                RunFrame(deltaTime);
        }

        /// <summary>The application gains or loses focus: each behaviour of the scene is told, as Unity does.</summary>
        public static void SetApplicationFocus(bool focus)
        {
            foreach (GameObject go in GameObject.Live())
            {
                foreach (Component c in new List<Component>(go.components))
                {
                    if (c is MonoBehaviour b && !b.destroyed)
                        SendMessage(b, "OnApplicationFocus", focus);
                }
            }
        }

        /// <summary>Destroys every object of the scene, lets go of all input and sets the clock back to 0.</summary>
        public static void ResetScene()
        {
            GameObject.ClearScene();
            Input.Clear();
            Event.current = null;
            Time.time = 0f;
            Time.deltaTime = 0f;
        }

        /// <summary>Raised at the start of each frame, before any Update: the engine's own per-frame state.</summary>
        internal static event Action BeginFrame;

        /// <summary>Calls the behaviour's method of that name, of any access, as Unity calls its messages.</summary>
        internal static void SendMessage(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, AnyInstance | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.GetType()), null);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
