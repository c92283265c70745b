/*
 * Shows a player's win in bet units. It counts the displayed amount up to the model's Win field
 * whenever that field changes. A separate per-player event sets the amount at once, dropping any
 * running animation.
 */
using FruitSlots._SRC.FSM_PlayerFruit;
using SolreTec;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Tools;
using UnityEngine;
namespace FruitSlots._SRC.Player
{
    public class FruitPlayerWin : AIndexedBinder
    {
        [SerializeField] private DigitalText _win;

        /// <summary>
        /// The amount currently shown, in raw units before dividing by BetCost. Each count-up
        /// starts from here.
        /// </summary>
        private long _currentWin = 0;
        private long Win => Model.GetLong(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.Win.ToString()), 0);
        private int BetCost => Model.GetInt("BetCost", 1);
        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.Win.ToString())), ChangeWin);
            Model.EventManager.AddAction<long>($"OnP{Index}WinBetChanged", HardSet);

            ChangeWin();
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.Win.ToString())), ChangeWin);
            Model.EventManager.RemoveAction<long>($"OnP{Index}WinBetChanged", HardSet);
        }

        private void ChangeWin()
        {
            // A zero or negative win skips the animation and shows 0 at once.
            if (Win <= 0)
            {
                SetWin(0);
                return;
            }
            var start = _currentWin;
            // The duration scales with the distance and is capped: from 0 to 2 it takes 0.3 s, and
            // from 0 to 10 it would take 1.5 s, so it is capped at 0.7 s. A 0.2 s wait comes
            // first.
            var duration = Mathf.Min(Mathf.Abs( Win - _currentWin) * 0.15f, 0.7f);
            Path = EasingPath.EasingLinear(
                CPath.Create().Wait(0.2f), duration, 0f, 1, new CPathEasingAction((t) =>
                {
                    // Win is read on every step, so a change during the animation shifts the
                    // target.
                    SetWin((long)Mathf.Lerp(start, Win, t));
                }))
                .Action(() =>
                {
                    SetWin(Win);
                });
        }

        private void HardSet(long value)
        {
            // Clearing Path drops any count-up in progress, so it cannot overwrite the value set
            // here.
            Path = null;
            Model.EventManager.Invoke("OnSoundManagerStop", "balance_count");
            SetWin(value);
        }

        private void SetWin(long value)
        {
            _currentWin = value;
            // Integer division, floored at zero: 250 with a bet cost of 10 shows 25, and 255 also
            // shows 25.
            _win.SetText(System.Math.Max(0, _currentWin / BetCost).ToString());
        }
    }
}
