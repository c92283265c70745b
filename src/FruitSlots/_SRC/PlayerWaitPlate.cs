/*
 * Shows one player's waiting plate: a wait or ready label taken from PlayerIsReady, the total bet
 * text, and a show animation driven by ShowWaitPlate. Bind subscribes to the three model change
 * events for Index and syncs the labels; OnEnable syncs the labels again whenever the object is
 * enabled.
 */
using System;
using SolreTec;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Text;
using ZalmeNo.Tools.Anims.VFX;
using TMPro;
using UnityEngine;
using static ZalmeNo.Tools.Constants;

namespace FruitSlots._SRC
{
    public class PlayerWaitPlate : AIndexedBinder
    {
        [SerializeField] private AxAnim _showAnim;
        
        [SerializeField] private TMP_Text _waitText;
        [SerializeField] private TMP_Text _readyText;
        [SerializeField] private TMP_Text _totalBetText;

        /// <summary>
        /// Last visibility applied to _showAnim, used to skip repeated show or hide requests.
        /// </summary>
        private bool _isShow;

        private void OnEnable()
        {
            OnPlayerIsReadyChanged();
            OnTotalBetCountChanged();
        }

        protected override void Bind()
        {
            base.Bind();
            
            Model.EventManager.AddAction(OnChanged(CommonUtils.Field(Index, "PlayerIsReady")), OnPlayerIsReadyChanged);
            Model.EventManager.AddAction(OnChanged(CommonUtils.Field(Index, "TotalBetCount")), OnTotalBetCountChanged);
            Model.EventManager.AddAction(OnChanged(CommonUtils.Field(Index, "ShowWaitPlate")), OnShowWaitPlateChanged);

            OnPlayerIsReadyChanged();
            OnTotalBetCountChanged();
            // Start hidden: hard forces Stop even though _isShow is already false, and the model's
            // ShowWaitPlate value is not read until its change event fires.
            ShowWaitPlate(false, true);
        }

        protected override void Unbind()
        {
            base.Unbind();
            
            Model.EventManager.RemoveAction(OnChanged(CommonUtils.Field(Index, "PlayerIsReady")), OnPlayerIsReadyChanged);
            Model.EventManager.RemoveAction(OnChanged(CommonUtils.Field(Index, "TotalBetCount")), OnTotalBetCountChanged);
            Model.EventManager.RemoveAction(OnChanged(CommonUtils.Field(Index, "ShowWaitPlate")), OnShowWaitPlateChanged);
        }

        private void OnPlayerIsReadyChanged()
        {
            // A player who is not yet ready sees the wait label; a ready player sees the ready
            // label.
            SetWaitStatus(!Model.GetBool(CommonUtils.Field(Index, "PlayerIsReady")));
        }

        private void OnShowWaitPlateChanged()
        {
            ShowWaitPlate(Model.GetBool(CommonUtils.Field(Index, "ShowWaitPlate")));
        }

        private void OnTotalBetCountChanged()
        {
            _totalBetText.text = Text.Get("app.fruit_slot.totalBet", Model.GetInt(CommonUtils.Field(Index, "TotalBetCount")));
        }

        private void SetWaitStatus(bool isWait)
        {
            _waitText.gameObject.SetActive(isWait);
            _readyText.gameObject.SetActive(!isWait);
        }

        private void ShowWaitPlate(bool show, bool hard = false)
        {
            // A request for the current state is ignored unless hard is set, so the animation is
            // not restarted on every event.
            if (show == _isShow && !hard)
            {
                return;
            }

            _isShow = show;

            if (_isShow)
            {
                _showAnim.Play();
            }
            else
            {
                _showAnim.Stop();
            }
        }
    }
}
