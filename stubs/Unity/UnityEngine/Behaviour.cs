// Stand-in for Unity's Behaviour (UnityEngine); not the engine.
namespace UnityEngine
{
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
