// Stand-in for the TextMesh Pro package of the Unity engine, not its code: text that keeps its
// string and colour.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    /// <summary>Text on the canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world.</summary>
    public class TextMeshPro : TMP_Text { }
}
