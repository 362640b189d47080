// Stand-in for the Unity engine's Object: a name, destruction (a destroyed object compares equal
// to null, as in Unity), Instantiate and FindObjectOfType over the live objects of the scene.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && this.destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
                obj.OnDestroyed();
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        internal virtual void OnDestroyed()
        {
            this.destroyed = true;
        }

        /// <summary>A copy of the object; for a GameObject or a Component, of the whole object with its components and children, live in the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return (T)(Object)go.CloneIntoScene();
            if (original is Component c)
            {
                GameObject copy = c.gameObject.CloneIntoScene();
                return (T)(Object)copy.components[c.gameObject.components.IndexOf(c)];
            }
            T clone = (T)original.MemberwiseClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.Live())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is T t)
                        return t;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return this.name + " (" + this.GetType().FullName + ")";
        }
    }
}
