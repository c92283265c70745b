/*
 * Runs color and alpha tweens independently. Inherited color tweens only update a stored target
 * color, SetAlpha tweens a stored alpha, and Update writes their combination to the setter every
 * frame after the path advances.
 */
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims;
using ZalmeNo.Utils;
using UnityEngine;

namespace ZalmeNo.Games.Common.Tools
{
    public class ColorWithAlphaSeparateModule : ColorModule
    {
        private Color _targetColor;
        private float _targetAlpha;
        
        private void Start()
        {
            _targetColor = GetColor();
            _targetAlpha = GetColor().a;
        }
        
        protected override void  Update()
        {
            base.Update();
            // The alpha of _targetColor is always replaced here, so the alpha part of a color
            // tween has no visible effect.
            colorSetter.SetColor(_targetColor.SetA(_targetAlpha));
        }

        protected override void SetColor(Color color)
        {
            _targetColor = color;
        }

        public void SetAlpha(float time, float alpha, EasingTools.EasingFunction  easing, bool createNewPath = true)
        {
            float alphaCache = 0f;
            if (createNewPath || Path == null)
            {
                Path = CPath.Create();
            }
            Path.Action(() => { alphaCache = GetColor().a; });
            easing(Path, time, 0, 1, f => { _targetAlpha = Mathf.Lerp(alphaCache, alpha, f); });
        }
    }
}
