// Stand-in for Unity's TextMesh Pro TextMeshProUGUI (TMPro); not the engine.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
