/*
 * Shows a per-player number for the high/low risk game. When the target value arrives, the text
 * rolls random numbers for one second, and while it rolls a looping sound plays. It then settles
 * on the value kept in _doubleWin.
 */
using UnityEngine;
using ZalmeNo;
using ZalmeNo.Model;
using ZalmeNo.Path;
using System;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Text;
using TMPro;

namespace FruitSlots._SRC.Player
{
    public class FruitPlayerRiskGameNum : AIndexedBinder
    {
        [SerializeField] private TMP_Text _doubleText;
        private int _doubleWin;

        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.DoubleTargetValue.ToString()), PlayHiloAnim);
            Model.EventManager.AddAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.SetDoubleValue.ToString()), OnSetValue);
            // Starts at 0 until a target value arrives.
            _doubleText.text = 0.ToString();
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.RemoveAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.DoubleTargetValue.ToString()), PlayHiloAnim);
            Model.EventManager.RemoveAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.SetDoubleValue.ToString()), OnSetValue);
        }

        private void PlayHiloAnim(int value)
        {
            _doubleWin = value;
            Model.EventManager.Invoke("OnSoundManagerLoop", "tor_points");
            // For one second, every easing step writes a random number from 1 to 14, because the
            // int overload of Random.Range excludes its upper bound.
            Path = EasingPath.EasingLinear(CPath.Create(), 1f, 0f, 1f, new CPathEasingAction( (t) =>
            {
                _doubleText.text = UnityEngine.Random.Range(1, 15).ToString();
            }))
            .Action(() =>
            {
                Model.EventManager.Invoke("OnSoundManagerStop", "tor_points");
                _doubleText.text = _doubleWin.ToString();
            });
        }

        private void OnSetValue(int value)
        {
            // Resets to 0 whatever value the event carries.
            _doubleWin = 0;
            _doubleText.text = _doubleWin.ToString();
        }
    }
}
