// Stand-in for TextMesh Pro's TMP_Text: a UI graphic that holds its text.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// This class can be added directly here; in TextMesh Pro, TMP_Text is abstract.
    /// </summary>
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; }
    }
}
