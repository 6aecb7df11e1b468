// Stand-in for Unity's Input System InputSystemUIInputModule (UnityEngine.InputSystem.UI); not the engine.
namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
