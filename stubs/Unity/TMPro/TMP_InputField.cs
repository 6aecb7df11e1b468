// Stand-in for Unity's TextMesh Pro TMP_InputField (TMPro); not the engine.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    /// <summary>Setting text to a new value tells onValueChanged. The host plays the user by setting text and invoking
    /// onEndEdit.</summary>
    public class TMP_InputField : MonoBehaviour
    {
        private string current = "";

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();

        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        public string text
        {
            get => current;
            set
            {
                if (current != (value ?? ""))
                {
                    current = value ?? "";
                    onValueChanged.Invoke(current);
                }
            }
        }

        public void SetTextWithoutNotify(string input) => current = input ?? "";
    }
}
