/*
 * Each time the object is enabled, fills the loading bar along loadingAnimationCurve over time
 * seconds, then fires OnLoadComplete on the settings FSM.
 */
using ZalmeNo;
using ZalmeNo.Path;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Base;
using ZalmeNo.Model;

namespace FruitSlots._SRC
{
    public class FruitsLoadingScreen : MonoBehaviourExtBind
    {
        [SerializeField] private float time;
        [SerializeField] private Image loadingBar;
        [SerializeField] private AnimationCurve loadingAnimationCurve;

        [OnEnable]
        private void EnableThis()
        {
            PlayLoadingAnimation();
        }

        private void PlayLoadingAnimation()
        {
            Path = CPath.Create().EasingLinear(time, 0, 1, (t) =>
            {
                // The curve maps linear progress t in 0..1 to the fill amount, so it shapes the
                // bar's pace.
                loadingBar.fillAmount = loadingAnimationCurve.Evaluate(t);
            }).Action(() =>
            {
                Settings.Fsm.Invoke("OnLoadComplete");
            });
        }
    }
}
