/*
 * Drives one player's panel: its index label, an animated balance, an error popup, the
 * start-button label and the switch between the risk and normal game views. Bind subscribes
 * handlers to this Index's model change events and to the settings value-format event, then calls
 * them once to sync with the model; Unbind removes the same keys. ChangeBalance builds a timed
 * path that feeds SetBalance, the only writer of the balance texts.
 */
using TMPro;
using UnityEngine;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Text;
using ZalmeNo.Tools.Anims.VFX;
using ZalmeNo.Tools;
using UnityEngine.EventSystems;
using FruitSlots._SRC.Data;
using SolreTec;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Path;

namespace FruitSlots._SRC
{
    public class FruitPlayer : AIndexedBinder
    {
        [SerializeField] private float _timeUpdateBalance = 0.5f;
        [SerializeField] private TMP_Text idText;
        [SerializeField] private FSM_PlayerFruit.DigitalText _balance;
        [SerializeField] private TMP_Text _balanceReal;
        [SerializeField] private AxAnim _errorPopup;
        [SerializeField] private TMP_Text _tError;
        [SerializeField] private TMP_Text _tPlay;
        [SerializeField] private GameObject _riskGame;
        [SerializeField] private GameObject _normalGame;
        [SerializeField] private AxAnim _takeOrRiskMsg;

        private long _currentBalance;

        /// <summary>
        /// Starts at -1 so that a first model balance of 0 still counts as a change.
        /// </summary>
        private long _targetBalance = -1;

        private EFruitPlayerStatus _currentState;

        protected override void Bind()
        {
            idText.text = Index.ToString();
            
            Model.EventManager.AddAction(string.Format("OnP{0}BalanceChanged", Index), ChangeBalance);
            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "Error")), OnErrorChanged);
            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "ErrorVisible")), OnErrorVisibleChanged);
            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "RiskGameActive")), OnRiskGameActiveChanged);
            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "TotalBetCount")), OnTotalBetCountChanged);
            
            Settings.Model.EventManager.AddAction(Constants.OnChanged("ValueFormat"), OnValueFormatChanged);
            
            // Initial sync; the error text itself is read only when the error is visible.
            ChangeBalance();
            OnErrorVisibleChanged();
            OnTotalBetCountChanged();
            OnRiskGameActiveChanged();
        }

        protected override void Unbind()
        {
            Model.EventManager.RemoveAction(string.Format("OnP{0}BalanceChanged", Index), ChangeBalance);
            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "Error")), OnErrorChanged);
            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "ErrorVisible")), OnErrorVisibleChanged);
            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "RiskGameActive")), OnRiskGameActiveChanged);
            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "TotalBetCount")), OnTotalBetCountChanged);
            Settings.Model.EventManager.RemoveAction(Constants.OnChanged("ValueFormat"), OnValueFormatChanged);
        }

        private void ChangeBalance()
        {
            long newBalance = Model.Get<long>(string.Format("P{0}Balance", Index), 0);

            // Skip if the animation is already heading for this value, or while this player's
            // balance lock is set; _targetBalance stays unchanged then, so a later change event
            // still animates.
            if (newBalance == _targetBalance || Model.GetBool(string.Format("P{0}UpdateBalanceLock", Index)))
            {
                return;
            }

            _targetBalance = newBalance;
            var start = _currentBalance;
            // A third of a second per unit of change, capped at _timeUpdateBalance: 100 to 101
            // takes about 0.33 s, while 100 to 400 would take 100 s and is clamped to 0.5 s with
            // the default.
            var time = Mathf.Clamp(Mathf.Abs(newBalance - _currentBalance) / 3f, 0, _timeUpdateBalance);


            // After a 0.15 s pause, step from the shown value toward the new one, then set the
            // exact value, because the steps pass through float and a cast to long.
            Path = CPath.Create()
                .Wait(0.15f)
                .EasingLinear(time, 0, 1, t => SetBalance((long) Mathf.Lerp(start, newBalance, t)))
                .Action(() => SetBalance(newBalance));
        }

        private void OnErrorVisibleChanged()
        {
            if (Model.GetBool(CommonUtils.Field(Index, "ErrorVisible")))
            {
                OnErrorChanged();
                _errorPopup.Play();
            }
            else
            {
                _errorPopup.Stop();
            }
        }

        private void OnErrorChanged()
        {
            _tError.text = Model.GetString(CommonUtils.Field(Index, "Error")).Replace("PILOT", "ROCKET");
        }

        private void SetBalance(long value)
        {
            if (value < 0)
            {
                value = 0;
            }

            _currentBalance = value;
            // The bet text is the balance in whole bets by integer division, e.g. 250 with a
            // BetCost of 100 shows 2; the other text shows the full formatted value.
            var bet = Model.GetInt("BetCost", 1);
            _balance.SetText($"{_currentBalance / bet: 0}");
            _balanceReal.text = GameUtils.FormatValue(_currentBalance);
        }

        private void OnRiskGameActiveChanged()
        {
            bool newValue = Model.GetBool(CommonUtils.Field(Index, "RiskGameActive"));
            // Checked before SetActive so the take-or-risk message plays or stops only on a real
            // change.
            if (_riskGame.activeSelf != newValue)
            {
                if (newValue)
                {
                    _takeOrRiskMsg.Play();
                }
                else
                {
                    _takeOrRiskMsg.Stop();   
                }
            }
            _riskGame.SetActive(newValue);
            _normalGame.SetActive(!newValue);
        }

        private void OnValueFormatChanged()
        {
            // A running path rewrites the texts on each step and again at its end, so only an idle
            // view needs redrawing.
            if (Path == null ||!Path.IsPlaying)
            {
                SetBalance(_currentBalance);
            }
        }

        private void OnTotalBetCountChanged()
        {
            int betCount = Model.GetInt(CommonUtils.Field(Index, "TotalBetCount"));

            // A positive bet count goes into the start label; otherwise the plain start label is
            // used.
            _tPlay.text = betCount > 0
               ? Text.Get("app.fruit_slot.buttons.start_bet", betCount)
               : Text.Get("app.fruit_slot.buttons.start");
        }
    }
}
