/*
 * Animates a color through an AColorSetter on a path. SetColor captures the starting color when
 * the path reaches that step, then lerps toward the target with the chosen easing.
 */
using ZalmeNo.Base;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims;
using ZalmeNo.Utils;
using UnityEngine;

namespace ZalmeNo.Games.Common.Tools
{
    public class ColorModule : MonoBehaviourLight
    {
        [SerializeField]
        protected AColorSetter colorSetter;

        protected void Awake()
        {
            if (colorSetter == null)
            {
                colorSetter = GetComponent<AColorSetter>();
            }
        }

        public void SetColor(float time, Color color, EEasingType easing = EEasingType.Linear, bool createNewPath = true)
        {
            Color colorCache = Color.white;
            // Passing createNewPath false appends to the running path, so tweens chain one after
            // another.
            if (createNewPath || Path == null)
            {
                Path = CPath.Create();
            }
            // The color is read inside the path, not at call time, so a chained tween starts from
            // where the previous one ended.
            Path.Action(() => { colorCache = GetColor(); });
            var easingFunc = EasingTools.GetEasingFunc(easing);
            easingFunc(Path, time, 0, 1, f => { SetColor(Color.Lerp(colorCache, color, f)); });
        }

        public Color GetColor()
        {
            return colorSetter.GetColor();
        }

        protected virtual void SetColor(Color color)
        {
            colorSetter.SetColor(color);
        }
    }
}
