using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Common.GameComponents.Logo
{
    // Shows the logo in an image; hidden while there is none.
    public class LogoItem : ALogoItem
    {
        [SerializeField]
        private Image image;

        public override void SetSprite(Sprite sprite)
        {
            image.sprite = sprite;
            image.enabled = sprite != null;
        }
    }
}
