/*
 * Reads and writes the color of a UI Graphic on the same object. RequireComponent ensures one
 * exists, and Awake caches it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalmeNo.Games.Common.Tools
{
    [RequireComponent(typeof(Graphic))]
    public class ColorSetterGraphic : AColorSetter
    {
        private Graphic _graphic;

        private void Awake()
        {
            _graphic = GetComponent<Graphic>();
        }

        public override Color GetColor()
        {
            return _graphic.color;
        }

        public override Color SetColor(Color color)
        {
            return _graphic.color = color;
        }
    }
}
