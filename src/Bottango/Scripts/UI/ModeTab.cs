namespace Bottango.Scripts.UI
{
    using JalveVio.Core.Transitionable;
    using UnityEngine;

    /// <summary>
    /// A menu's tab button, shown as chosen ("active") or not ("inactive").
    /// </summary>
    public class ModeTab : MonoBehaviour
    {
        [SerializeField] TransitionableObject chosenTransition;

        public void SetActive(bool active)
        {
            chosenTransition.TransitionTo(active ? "active" : "inactive");
        }
    }
}
