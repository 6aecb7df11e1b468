/*
 * Shows or hides a menu through its optional transition in response to UIEvent_MenuBecameActive,
 * so that menus listening for the same event behave as a mutually exclusive group. Each instance
 * starts inactive in Awake. It turns on when the event names its own runtime type and off when the
 * event names another type or no type at all. Every event is still passed on to BaseMenu.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;
    using Core.Transitionable;
    using Core.UI;
    using UnityEngine;

    public class ActivatableBaseMenu : BaseMenu
    {
        [SerializeField] protected TransitionableObject activeTransition;

        protected bool isActive;

        protected override void Awake()
        {
            base.Awake();


            // The flag and the transition are both put in the inactive state at startup, so later
            // events compare against a known state.
            isActive = false;
            if (activeTransition != null)
                activeTransition.TransitionTo("inactive",false);
        }

        public override void HandleEvent(BaseEvent baseEvent)
        {
            if (baseEvent is UIEvent_MenuBecameActive activeEvent)
            {
                if (activeEvent.menuToSetActive != null)
                {
                    // GetType() gives the exact runtime type, so a subclass instance does not
                    // respond to an event that names its parent menu type.
                    if (activeEvent.menuToSetActive == this.GetType())
                    {
                        // SetActive is only called on a real state change, so a repeated event for
                        // an already active menu does not restart its transition.
                        if (!isActive)
                        {
                            SetActive(true);
                        }
                    }
                    else
                    {
                        if(isActive)
                        {
                            SetActive(false);
                        }
                    }
                }
                else
                {
                    //no menu selected, close all
                    if (isActive)
                    {
                        SetActive(false);
                    }
                }
            }
            // Runs for every event, including menu events already handled above.
            base.HandleEvent(baseEvent);
        }

        /// <summary>
        /// The flag is updated even when no transition is assigned, so callers and HandleEvent see
        /// a consistent state either way.
        /// </summary>
        public virtual void SetActive(bool active)
        {
            isActive = active;
            
            if (activeTransition != null)
            {
                if (active)
                {
                    activeTransition.TransitionTo("active");
                }
                else
                {
                    activeTransition.TransitionTo("inactive");
                }
            }
        }
    }
}
