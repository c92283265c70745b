/*
 * Reads and writes a SpriteRenderer's color on the same object. RequireComponent ensures the
 * renderer exists, and Awake caches it for the overrides.
 */
using UnityEngine;

namespace ZalmeNo.Games.Common.Tools
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ColorSetterSpriteRenderer : AColorSetter
    {
        private SpriteRenderer _spriteRenderer;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override Color GetColor()
        {
            return _spriteRenderer.color;
        }

        public override Color SetColor(Color color)
        {
            return _spriteRenderer.color = color;
        }
    }
}
