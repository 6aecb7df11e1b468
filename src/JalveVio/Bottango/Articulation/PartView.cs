namespace JalveVio.Bottango.Articulation
{
    using UnityEngine;

    /// <summary>
    /// The scene object of a part; each part kind adds its own subclass.
    /// </summary>
    public class PartView : MonoBehaviour
    {
        public Part part;

        public void ResetViewTransformToHomeTransform()
        {
            transform.localPosition = part.HomeLocalPosition;
            transform.localRotation = part.HomeLocalRotation;
        }
    }
}
