// Stand-in for Unity's Image (UnityEngine.UI); not the engine.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
