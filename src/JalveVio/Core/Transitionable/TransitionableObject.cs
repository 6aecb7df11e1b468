namespace JalveVio.Core.Transitionable
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Moves its object between named states ("selected", "active", ...): each state object is
    /// named after the state it shows in. An animated move lands after transitionSeconds; Hide
    /// ends by deactivating the object.
    /// </summary>
    public class TransitionableObject : MonoBehaviour
    {
        const string ShownState = "shown";
        const string HiddenState = "hidden";

        [SerializeField] List<GameObject> stateObjects = new List<GameObject>();
        [SerializeField] float transitionSeconds = 0.15f;

        /// <summary>
        /// The state moved to, landed or not.
        /// </summary>
        public string state { get; private set; }

        float remainingSeconds;
        bool ignoreNextSetInactive;

        public void TransitionTo(string newState, bool animate = true)
        {
            state = newState;
            // An inactive object does not animate, it lands at once.
            remainingSeconds = animate && gameObject.activeInHierarchy ? transitionSeconds : 0f;
            if (remainingSeconds <= 0f)
            {
                Land();
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            TransitionTo(ShownState);
        }

        public void Hide()
        {
            TransitionTo(HiddenState);
        }

        public void IgnoreNextSetInactive()
        {
            ignoreNextSetInactive = true;
        }

        private void Update()
        {
            if (remainingSeconds > 0f)
            {
                remainingSeconds -= Time.deltaTime;
                if (remainingSeconds <= 0f)
                {
                    Land();
                }
            }
        }

        void Land()
        {
            remainingSeconds = 0f;
            foreach (GameObject stateObject in stateObjects)
            {
                stateObject.SetActive(stateObject.name == state);
            }
            if (state == HiddenState)
            {
                if (ignoreNextSetInactive)
                {
                    ignoreNextSetInactive = false;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
