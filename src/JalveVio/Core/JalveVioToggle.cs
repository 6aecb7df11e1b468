namespace JalveVio.Core
{
    using System;
    using Transitionable;
    using UnityEngine;

    /// <summary>
    /// An on/off switch. A click flips it and tells onToggled; SetState only shows a state, with
    /// or without animating the move.
    /// </summary>
    public class JalveVioToggle : MonoBehaviour
    {
        [SerializeField] TransitionableObject stateTransition;

        /// <summary>
        /// The handler the scene wires the switch to.
        /// </summary>
        public Action<bool> onToggled;

        private bool isOn;

        public void SetState(bool isOn, bool animate)
        {
            this.isOn = isOn;
            stateTransition.TransitionTo(isOn ? "on" : "off", animate);
        }

        public void HandleClick()
        {
            SetState(!isOn, true);
            if (onToggled != null)
            {
                onToggled.Invoke(isOn);
            }
        }
    }
}
