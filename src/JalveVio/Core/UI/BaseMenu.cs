namespace JalveVio.Core.UI
{
    using Events;
    using UnityEngine;

    /// <summary>
    /// Base of the studio's menus: it hears every event while it lives and is configured once
    /// when it starts, after every object of the scene has woken.
    /// </summary>
    public class BaseMenu : MonoBehaviour, IEventResponder
    {
        protected virtual void Awake()
        {
            EventsManager.Instance.RegisterResponder(this, true);
        }

        private void Start()
        {
            Configure();
        }

        /// <summary>
        /// Fills the menu from the studio's current state; menus with content override it.
        /// </summary>
        public virtual void Configure()
        {
        }

        /// <summary>
        /// Menus that react to events override it; the base has none to react to.
        /// </summary>
        public virtual void HandleEvent(BaseEvent baseEvent)
        {
        }

        public virtual void OnDestroy()
        {
            if (EventsManager.Instance != null)
            {
                EventsManager.Instance.RegisterResponder(this, false);
            }
        }
    }
}
