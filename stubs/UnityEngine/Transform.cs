// Stand-in for the Unity engine's Transform: the hierarchy, a position and Euler angles. Positions
// add up along the hierarchy; a parent's rotation does not turn its children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return this.parentTransform; }
            set
            {
                // A transform given itself, or one of its children, as parent keeps the parent it had.
                for (Transform t = value; t != null; t = t.parentTransform)
                {
                    if (t == this)
                        return;
                }
                Vector3 world = this.position;
                if (this.parentTransform != null)
                    this.parentTransform.children.Remove(this);
                this.parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                this.position = world;
            }
        }

        public Vector3 position
        {
            get { return this.parentTransform == null ? this.localPosition : this.parentTransform.position + this.localPosition; }
            set { this.localPosition = this.parentTransform == null ? value : value - this.parentTransform.position; }
        }

        public Vector3 forward
        {
            get
            {
                Vector3 e = this.localEulerAngles;
                double pitch = e.x * Math.PI / 180.0, yaw = e.y * Math.PI / 180.0;
                return new Vector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        /// <summary>The direct child of that name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            this.localEulerAngles += axis.normalized * angle;
        }

        internal void CopyFrom(Transform other)
        {
            this.localPosition = other.localPosition;
            this.localEulerAngles = other.localEulerAngles;
        }

        internal override Component CloneFor(GameObject owner)
        {
            throw new InvalidOperationException("A transform is cloned with its GameObject.");
        }
    }
}
