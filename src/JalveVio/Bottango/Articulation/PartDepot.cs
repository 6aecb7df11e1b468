namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// The project's parts with their parent links. Parts made here are initialised and get a
    /// spawned view.
    /// </summary>
    public class PartDepot
    {
        public static PartDepot Instance { get; private set; }

        private readonly List<Part> parts = new List<Part>();

        public PartDepot()
        {
            Instance = this;
        }

        /// <summary>
        /// A parent that cannot hold children passes the new part up to the nearest ancestor that
        /// can.
        /// </summary>
        public T CreatePart<T>(Part parent, Vector3 homeLocalPosition, Quaternion homeLocalRotation) where T : Part, new()
        {
            T part = new T();
            part.InitAsNew(homeLocalPosition, homeLocalRotation);
            while (parent != null && !parent.CanBeParent())
            {
                parent = parent.GetParent();
            }
            AddPartAndSpawnView(part, parent);
            return part;
        }

        /// <summary>
        /// The copy sits beside the original, under the same parent.
        /// </summary>
        public Part DuplicatePart(Part part)
        {
            Part clone = part.CreateDuplicate();
            part.DeepCopyFieldsOntoPart(clone, true);
            AddPartAndSpawnView(clone, part.GetParent());
            return clone;
        }

        private void AddPartAndSpawnView(Part part, Part parent)
        {
            part.parent = parent;
            parts.Add(part);
            part.AttachView(new GameObject(), new PartSpawnArguments(parent));
        }

        public IEnumerable<T> GetParts<T>()
        {
            return parts.OfType<T>();
        }

        public List<Part> GetAllChildPartsRecursive(Part part)
        {
            List<Part> children = new List<Part>();
            foreach (Part child in parts)
            {
                if (child.GetParent() == part)
                {
                    children.Add(child);
                    children.AddRange(GetAllChildPartsRecursive(child));
                }
            }
            return children;
        }

        public List<IAnimatable> GetAllAnimatables()
        {
            return GetParts<IAnimatable>().ToList();
        }
    }
}
