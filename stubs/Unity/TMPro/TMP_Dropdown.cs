// Stand-in for Unity's TextMesh Pro TMP_Dropdown (TMPro); not the engine.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    /// <summary>A choice among options by index; setting value (to a new one) tells onValueChanged.</summary>
    public class TMP_Dropdown : MonoBehaviour
    {
        private int current;

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        public int value
        {
            get => current;
            set
            {
                if (current != value)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void SetValueWithoutNotify(int input) => current = input;
    }
}
