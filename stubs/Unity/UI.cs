// Stand-in for Unity's UI (UnityEngine.UI Graphic, Image, CanvasGroup): components that hold what they would draw.
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// This class can be added directly here; Unity's Graphic is abstract.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
