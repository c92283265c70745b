/*
 * Plays this player's win popup when the ShowWinMessage event fires, choosing the big-win or
 * normal object and a matching sound.
 */
using SolreTec;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims.VFX;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class WinPopup : AIndexedBinder
    {
        [SerializeField] private AxAnim _animator;
        [SerializeField] private GameObject _bigWin;
        [SerializeField] private GameObject _win;

        [SerializeField] private float _timeToEnable = 0.2f;
        [SerializeField] private float _timeToDisable = 0.5f;
        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction<bool, float>(CommonUtils.Event(Index, "ShowWinMessage"), ShowWinMessage);
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.RemoveAction<bool, float>(CommonUtils.Event(Index, "ShowWinMessage"), ShowWinMessage);
        }

        private void ShowWinMessage(bool big, float time)
        {
            // The chosen object is captured so that the closing steps hide the same one.
            GameObject winObj = big ? _bigWin : _win;
            _animator.Play();
            Model.EventManager.Invoke("OnSoundManagerPlay", big ? "popup_bigwin" : "popup_youwin");
            // Timing is measured from the event: the object appears after _timeToEnable, the out
            // sound and animation stop come at time, and the object hides _timeToDisable later;
            // with time 3 and the default values it appears at 0.2 s, goes out at 3 s and hides at
            // 3.5 s.
            Path = CPath.Create()
                        .Wait(_timeToEnable)
                        .Action(() => winObj.SetActive(true))
                        .Wait(time - _timeToEnable)
                        .Action(() =>
                        {
                            Model.EventManager.Invoke("OnSoundManagerPlay", "popup_out");
                            _animator.Stop();
                        })
                        .Wait(_timeToDisable)
                        .Action(() => winObj.SetActive(false));
        }
        
    }
}
