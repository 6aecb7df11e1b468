// Stand-in for Unity's Component (UnityEngine); not the engine.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        // awoken: Awake was sent; live: OnEnable was sent and OnDisable not since.
        internal bool awoken, live;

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

        public T GetComponent<T>() => owner.GetComponent<T>();

        // Only a Behaviour can be switched off.
        internal virtual bool enabledSelf => true;
    }
}
