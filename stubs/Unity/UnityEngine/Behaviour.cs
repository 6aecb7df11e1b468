// Stand-in for Unity's Behaviour (UnityEngine): a plain replacement so the project's scripts run outside the engine; not the engine.
namespace UnityEngine
{
    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (!(owner is null))
                {
                    owner.Refresh(this);
                }
            }
        }

        internal override bool enabledSelf => isEnabled;
    }
}
