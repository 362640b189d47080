// Stand-in for the Unity engine's GameObject: name, transform, active state, tag, layer and its
// components. A GameObject made with new is live in the scene; a prefab loaded from Resources is not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> live = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        private bool activeSelf = true;
        internal bool inScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.tag = "Untagged";
            this.inScene = inScene;
            if (inScene)
                live.Add(this);
            Transform t = new Transform();
            t.gameObject = this;
            this.components.Add(t);
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = this.transform.parent;
                return this.activeSelf && !this.destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: no OnEnable or OnDisable is sent, whereas Unity sends them to
            // the object's behaviours when the change alters its active state.
            this.activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            this.components.Add(component);
            // Awake is sent at once even if the object is inactive, whereas Unity waits until the
            // GameObject becomes active.
            if (component is MonoBehaviour behaviour)
                Host.SendMessage(behaviour, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in this.components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = this.GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            this.Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found)
        {
            if (!this.activeInHierarchy && this.inScene)
                return;
            foreach (Component c in this.components)
            {
                if (c is T t)
                    found.Add(t);
            }
            foreach (Transform child in this.transform.children)
                child.gameObject.Collect(found);
        }

        internal static List<GameObject> Live()
        {
            live.RemoveAll(go => go.destroyed);
            return new List<GameObject>(live);
        }

        internal static void ClearScene()
        {
            foreach (GameObject go in Live())
                go.destroyed = true;
            live.Clear();
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            foreach (Component c in this.components)
                c.destroyed = true;
            foreach (Transform child in new List<Transform>(this.transform.children))
                child.gameObject.OnDestroyed();
            if (this.transform.parent != null)
                this.transform.parent.children.Remove(this.transform);
            live.Remove(this);
        }

        internal GameObject CloneIntoScene()
        {
            GameObject copy = this.CloneTree(null);
            copy.name = this.name + "(Clone)";
            return copy;
        }

        private GameObject CloneTree(Transform parent)
        {
            GameObject copy = new GameObject(this.name, true);
            copy.tag = this.tag;
            copy.layer = this.layer;
            copy.activeSelf = this.activeSelf;
            copy.transform.CopyFrom(this.transform);
            if (parent != null)
                copy.transform.parent = parent;
            for (int i = 1; i < this.components.Count; i++)
                copy.components.Add(this.components[i].CloneFor(copy));
            foreach (Transform child in this.transform.children)
                child.gameObject.CloneTree(copy.transform);
            return copy;
        }
    }
}
