/*
 * Base for a component that shows a logo sprite; each subclass decides how the sprite is
 * displayed.
 */
using UnityEngine;

namespace SolreTec.Common.GameComponents.Logo
{
    public abstract class ALogoItem : MonoBehaviour
    {
        public abstract void SetSprite(Sprite sprite);
    }
}
