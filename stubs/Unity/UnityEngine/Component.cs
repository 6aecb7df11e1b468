// Stand-in for Unity's Component (UnityEngine); not the engine.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        // awoken: Awake was sent; live: OnEnable was sent and OnDisable not since; started: Start was sent.
        internal bool awoken, live, started;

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

        /// <summary>Components that are a T here and in the ancestors, nearest first (active ones).</summary>
        public T[] GetComponentsInParent<T>()
        {
            var found = new System.Collections.Generic.List<T>();
            for (Transform level = transform; !(level is null); level = level.parent)
            {
                if (level.gameObject.activeInHierarchy)
                {
                    found.AddRange(level.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }
    }
}
