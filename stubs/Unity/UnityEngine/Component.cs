// Stand-in for Unity's Component (UnityEngine): a plain replacement so the project's scripts run outside the engine; not the engine.
namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        /// <summary>Awake has been sent.</summary>
        internal bool awoken;

        /// <summary>OnEnable has been sent and OnDisable not since.</summary>
        internal bool live;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner is null ? null : owner.name;
            set
            {
                if (!(owner is null))
                {
                    owner.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        /// <summary>Whether the component itself is enabled (only a Behaviour can be switched off).</summary>
        internal virtual bool enabledSelf => true;
    }
}
