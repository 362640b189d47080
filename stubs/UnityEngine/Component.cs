// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: a part of a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>A component's name is its GameObject's.</summary>
        public override string name
        {
            get { return this.gameObject.name; }
            set { this.gameObject.name = value; }
        }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public string tag
        {
            get { return this.gameObject.tag; }
            set { this.gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.gameObject.GetComponentsInChildren<T>();
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)this.MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }

        /// <summary>
        /// The component leaves its GameObject at once, even through Destroy, whereas Unity's
        /// Destroy delays this until after the current Update loop.
        /// </summary>
        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            if (this.gameObject != null)
                this.gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
