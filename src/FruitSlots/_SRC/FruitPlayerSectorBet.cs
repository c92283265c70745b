/*
 * Bet-sector variant of FruitPlayerSector: it gives no click feedback, plays an active animation
 * while active, and plays a win animation when this player's OnPlayWinSector event lists its
 * SectorId. The event subscription is added after the base binding and removed in Unbind.
 */
using System;
using System.Collections.Generic;
using FruitSlots._SRC.Sectors;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Model;
using ZalmeNo.Tools.Anims.VFX;
using SolreTec.Common.Tools.Indexing;
using SolreTec;

namespace FruitSlots._SRC
{
    public class FruitPlayerSectorBet : FruitPlayerSector
    {
        [SerializeField] private AxAnim _activeAnim;
        [SerializeField] private AxAnim _winAnim;
        
        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction<List<int>>(CommonUtils.Event(Index, "OnPlayWinSector"), OnPlayWinSector);
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.RemoveAction<List<int>>(CommonUtils.Event(Index, "OnPlayWinSector"), OnPlayWinSector);
        }

        protected override void PlayClick() { }

        protected override void SetInactiveState()
        {
            // Leaving the active state also resets the win animation, so no win display remains.
            _winAnim.ResetThis();
            _activeAnim.Stop();
        }

        protected override void SetActiveState()
        {
            _activeAnim.Play();
        }

        private void OnPlayWinSector(List<int> winSectors)
        {
            if(winSectors.Contains(SectorId))
                _winAnim.Play();
        }
    }
}
