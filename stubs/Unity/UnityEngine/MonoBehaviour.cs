// Stand-in for Unity's MonoBehaviour (UnityEngine): a plain replacement so the project's scripts run outside the engine; not the engine.
namespace UnityEngine
{
    /// <summary>Base of scripts; receives Awake, OnEnable, OnDisable, OnDestroy and Update (see StandInHost).</summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
