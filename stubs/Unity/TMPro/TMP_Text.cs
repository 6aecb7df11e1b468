// Stand-in for Unity's TextMesh Pro TMP_Text (TMPro); not the engine.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
