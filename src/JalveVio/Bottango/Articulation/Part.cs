namespace JalveVio.Bottango.Articulation
{
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// A piece of the robot in the project: placed at its home transform under its parent part and
    /// shown by a view spawned into the scene.
    /// </summary>
    public abstract class Part
    {
        public string Name = string.Empty;
        public Vector3 HomeLocalPosition;
        public Quaternion HomeLocalRotation = Quaternion.identity;
        public Color Color = Color.white;
        public Vector3 Size = Vector3.one;

        [JsonIgnore]
        public PartView partView;

        internal Part parent;

        public Part GetParent()
        {
            return parent;
        }

        /// <summary>
        /// Adds a plain PartView unless the subclass already put its own view on the object, then
        /// places the view under the parent's view at the home transform.
        /// </summary>
        public virtual void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
        {
            if (partView == null || partView.gameObject != instantiatedView)
            {
                partView = instantiatedView.AddComponent<PartView>();
            }
            partView.part = this;
            instantiatedView.name = Name;
            if (arguments.parent != null && arguments.parent.partView != null)
            {
                instantiatedView.transform.SetParent(arguments.parent.partView.transform);
            }
            partView.ResetViewTransformToHomeTransform();
        }

        public virtual void InitAsNew(Vector3 startingHomeLocalPos, Quaternion startingHomeLocalRot)
        {
            HomeLocalPosition = startingHomeLocalPos;
            HomeLocalRotation = startingHomeLocalRot;
        }

        /// <summary>
        /// Copies the part's own fields onto a blank duplicate; with rename the copy's name is
        /// marked as a copy.
        /// </summary>
        public virtual void DeepCopyFieldsOntoPart(Part clone, bool rename)
        {
            clone.Name = rename ? Name + " Copy" : Name;
            clone.HomeLocalPosition = HomeLocalPosition;
            clone.HomeLocalRotation = HomeLocalRotation;
            clone.Color = Color;
            clone.Size = Size;
        }

        public virtual bool CanBeParent()
        {
            return true;
        }

        /// <summary>
        /// A blank part of the same kind, filled afterwards by DeepCopyFieldsOntoPart.
        /// </summary>
        public abstract Part CreateDuplicate();
    }
}
