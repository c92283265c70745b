/*
 * Shows how many bets a player has placed on one fruit type. It reads the per-player PlayerBets
 * dictionary on every change and writes the count as a two-digit text. The change animation plays
 * only when the count for that fruit actually changes.
 */
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Model;
using ZalmeNo.Tools;
using ZalmeNo.Tools.Anims.VFX;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
namespace FruitSlots._SRC.Sectors
{
    public class FruitPlayerSectorBetCount : AIndexedBinder
    {
        [SerializeField] private EFruitsType _fruitsType;
        [SerializeField] private AxAnim _changeValueAnim;
        [SerializeField] private TMP_Text _valueText;

        /// <summary>
        /// Starts at -1, so the first count found, even 0, counts as a change and plays the
        /// animation.
        /// </summary>
        private int _currentBets = -1;

        protected override void Bind()
        {
            base.Bind();

            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerBets.ToString())), OnPlayerBetsChanged);
            OnPlayerBetsChanged();
        }

        protected override void Unbind()
        {
            base.Unbind();

            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerBets.ToString())), OnPlayerBetsChanged);
        }

        private void OnPlayerBetsChanged()
        {
            // A missing field reads as an empty dictionary, which shows 0.
            Dictionary<EFruitsType, int> dictionary = Model.Get(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerBets.ToString()), new Dictionary<EFruitsType, int>());
            if (dictionary.TryGetValue(_fruitsType, out int betCount))
            {
                if(_currentBets != betCount)
                    SetNewValue(betCount, true);
            }
            else
            {
                // With no entry for this fruit, the text is reset to 0 on every change event, with
                // no animation.
                SetNewValue(0, false);
            }
        }

        private void SetNewValue(int newValue, bool playAnim)
        {
            if (playAnim)
            {
                _changeValueAnim.Play();
            }

            _currentBets = newValue;
            // Padded to at least two digits: 5 shows "05", 12 shows "12" and 123 shows "123".
            _valueText.text = $"{newValue:00}";
        }
    }
}
