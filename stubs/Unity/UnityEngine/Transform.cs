// Stand-in for Unity's Transform (UnityEngine); not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Place of a GameObject in the hierarchy; position = parent's position + localPosition turned by the parents' rotations.</summary>
    public class Transform : Component
    {
        private Transform parentTransform;

        internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.WorldRotation() * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.WorldRotation()) * (value - parentTransform.position);
        }

        /// <summary>The rotation in the world: localRotation, then each parent's.</summary>
        private Quaternion WorldRotation()
        {
            return parentTransform is null ? localRotation : parentTransform.WorldRotation() * localRotation;
        }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves under parent (null: to the root); OnEnable/OnDisable follow the new active state.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!ReferenceEquals(parent, parentTransform))
            {
                Attach(parent, worldPositionStays);
                gameObject.RefreshTree();
            }
        }

        public void SetSiblingIndex(int index)
        {
            if (!(parentTransform is null))
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
            }
        }

        /// <summary>Moves under parent without sending any message.</summary>
        internal void Attach(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        internal void ClearHierarchy()
        {
            parentTransform = null;
            children = new List<Transform>();
        }
    }
}
