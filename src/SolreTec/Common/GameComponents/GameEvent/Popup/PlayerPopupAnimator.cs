/*
 * A popup driven by an Animator bool. Show fills the text through the base class, raises the Show
 * flag and plays a sound for cash popups. After timeAnim it plays the optional stop sound and
 * lowers the flag, and after a further timeDisable it deactivates the object.
 */
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using UnityEngine;

namespace SolreTec.Common.GameComponents.GameEvent.Popup
{
    public class PlayerPopupAnimator : APlayerPopup
    {
        [SerializeField]
        private Animator anim;
        [SerializeField]
        private float timeAnim;
        [SerializeField]
        private float timeDisable;
        [SerializeField] private string _soundOnStop;
        
        /// <summary>
        /// The hash is computed once, so SetBool needs no string lookup on each call.
        /// </summary>
        private static readonly int s_Show = Animator.StringToHash("Show");

        public override void Show(string title, string value, int playerIndex)
        {
            base.Show(title, value, playerIndex);
            
            anim.SetBool(s_Show, true);

            // Only CashIn and CashOut get a sound here; other popup types play none from this
            // switch.
            switch (PopupType)
            {
                case EGameEventType.CashIn:
                    Model.EventManager.Invoke("OnSoundManagerPlay", "cash_in");
                    
                    break;
                case EGameEventType.CashOut:
                    Model.EventManager.Invoke("OnSoundManagerPlay", "cash_out");
                    break;
            }
            
            // Path is reassigned on every Show, and the popup stays active for timeAnim plus
            // timeDisable; for example, 2 s + 0.5 s = 2.5 s.
            Path = CPath.Create().Wait(timeAnim).Action(() =>
            {
                if (!string.IsNullOrEmpty(_soundOnStop)) 
                    Model.EventManager.Invoke("OnSoundManagerPlay", _soundOnStop); 
                anim.SetBool(s_Show, false);
            }).Wait(timeDisable).Action(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
