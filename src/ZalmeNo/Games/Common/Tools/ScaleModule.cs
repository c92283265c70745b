/*
 * Tweens local scale on a path with an easing curve. It captures the start scale when the path
 * reaches that step, so chained calls with createNewPath false continue from the previous end.
 * SetScaleHard clears the path and sets the scale at once.
 */
using ZalmeNo.Base;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims;
using ZalmeNo.Utils;
using UnityEngine;

namespace ZalmeNo.Games.Common.Tools
{
    public class ScaleModule : MonoBehaviourLight
    {
        private Transform _transformCache;

        private void Awake()
        {
            _transformCache = transform;
        }

        public void ScaleTo(float time, Vector3 scale, EEasingType easing = EEasingType.Linear, bool createNewPath = true)
        {
            Vector3 scaleCache = Vector3.zero;
            if (createNewPath || Path == null)
            {
                Path = CPath.Create();
            }
            Path.Action(() => { scaleCache = _transformCache.localScale; });
            var easingFunc = EasingTools.GetEasingFunc(easing);
            easingFunc(Path, time, 0, 1, f => { _transformCache.localScale = Vector3.Lerp(scaleCache, scale, f); });
        }

        public void SetScaleHard(Vector3 scale)
        {
            Path = null;
            _transformCache.localScale = scale;
        }
    }
}
