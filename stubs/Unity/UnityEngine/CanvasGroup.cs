// Stand-in for Unity's CanvasGroup (UnityEngine); not the engine.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
