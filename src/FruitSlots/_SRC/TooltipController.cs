/*
 * Per-player tooltip panel. It shows status text, the bet formula after a round and a win
 * animation with flickering lights, a text pulse and stars flying to a target. Initialize assigns
 * the player Index and the star target after a short delay, and Disable sets Index back to 0.
 * Everything it binds is keyed by Index. Status changes and risk-game changes both go through
 * ChangeState, which does nothing while the risk game is active. All animations share the one
 * Path: win effects are chained onto it, and the idle text pulse is skipped while it plays.
 */
using FruitSlots._SRC.Data;
using FruitSlots._SRC.Field;
using ZalmeNo;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using ZalmeNo.Tools;
using System;
using System.Collections;
using UnityEngine;
using Image = UnityEngine.UI.Image;
namespace FruitSlots._SRC
{
    public class TooltipController : SolreTec.Common.Tools.Indexing.AIndexedBinder
    {
        public RectTransform rectTransform;

        /// <summary>
        /// Length in seconds of the win pulse that PlayAnimWin chains onto Path.
        /// </summary>
        [SerializeField] private float time;
        /// <summary>
        /// Compared with the easing progress, which runs from 0 to 1, so it is a fraction of time
        /// rather than seconds.
        /// </summary>
        [SerializeField] private float starDelay;
        [SerializeField] private TMPro.TMP_Text formulaText;
        [SerializeField] private RectTransform startPoint;
        [SerializeField] private AnimationCurve scaleCurve;
        [SerializeField] private AnimationCurve scaleCurveLight;
        [SerializeField] private Gradient gradient;
        [SerializeField] private UnityEngine.UI.Image[] lights;
        [SerializeField] private Color blackTextColor;
        /// <summary>
        /// Indexes 2 and 3 are used, so at least four sprites are needed.
        /// </summary>
        [SerializeField] private Sprite[] lightsSprites;
        [SerializeField] private UnityEngine.UI.Image lightImage;
        [SerializeField] private ZalmeNo.Games.Common.Tools.ColorModule _blackForeground;
        [SerializeField] private ZalmeNo.Games.Common.Tools.ColorModule _textColor;
        [SerializeField] private ReelsLuckyStarPool _starPool;

        private bool RiskGame => Model.GetBool(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.RiskGameActive.ToString()), false);

        /// <summary>
        /// Ensures the stars fire once per win pulse. Cleared when the pulse ends.
        /// </summary>
        private bool _isStarShoot;
        /// <summary>
        /// Position of the lit light in SpinLightsAnim. It is kept between runs, so each spin
        /// resumes where the last one stopped.
        /// </summary>
        private int _currentIndex;
        private RectTransform _targetTransform;

        /// <summary>
        /// Opaque and fully transparent white, used for the lit and unlit lights in the spin.
        /// </summary>
        private readonly Color _colorA = new Color(1, 1, 1, 1);
        private readonly Color _colorB = new Color(1, 1, 1, 0);

        private void Awake()
        {
            // A tooltip without a player index stays hidden from the start.
            gameObject.SetActive(Index != 0);
        }

        public void Initialize(int index, RectTransform target)
        {
            // Hides the panel at once for index 0 or below. For a real index, Index and the target
            // are assigned after a 0.01 s delay, and the panel is then shown with its lights
            // reset.
            gameObject.SetActive(index > 0);
            if (index > 0)
            {
                OnDelay(() =>
                {
                    Index = index;
                    _targetTransform = target;
                    OffLights();
                    this.gameObject.SetActive(true);
                }, 0.01f);

            }
        }

        public void Disable()
        {
            // Index goes back to 0 before the panel is hidden. Initialize must run again before
            // the panel is reused.
            Index = 0;
            gameObject.SetActive(false);
        }

        #region Binding

        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerStatus.ToString())), OnPlayerStatusChanged);
            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.RiskGameActive.ToString())), OnRiskGameActive);

            Model.EventManager.AddAction<int, int, int, long>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.ShowTooltip.ToString()), ShowTooltip);

            // Brings the visuals in line with the risk-game flag. Outside the risk game this shows
            // the Ready look, not the stored PlayerStatus.
            OnRiskGameActive();
        }



        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerStatus.ToString())), OnPlayerStatusChanged);
            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.RiskGameActive.ToString())), OnRiskGameActive);
            Model.EventManager.RemoveAction<int, int, int, long>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.ShowTooltip.ToString()), ShowTooltip);
        }

        #endregion

        #region Anims
        private void OffLights()
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].color = Color.clear;
            }
            // The background image dims to 10% alpha with the unlit sprite.
            lightImage.color = new Color(1, 1, 1, 0.1f);
            lightImage.sprite = lightsSprites[3];
        }
        private void IdleLightsAnim()
        {
            // Over each second, PingPong(Time.time, 0.5) is above 0.25 from 0.25 s to 0.75 s. The
            // odd lights are lit for that half and the even lights for the other half.
            int period = Mathf.PingPong(Time.time, 0.5f) > 0.25f ? 1 : 0;
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].color = i % 2 == period ? Color.white : Color.clear;
            }
        }
        private IEnumerator SpinLightsAnim()
        {
            // Steps back one light every 0.05 s for two full laps: with 8 lights that is 16 steps,
            // or 0.8 s, ending where it started.
            for (int i = 0; i < lights.Length * 2; i++)
            {
                for (int j = 0; j < lights.Length; j++)
                {
                    lights[j].color = j == _currentIndex ? _colorA : _colorB;
                }
                yield return new WaitForSeconds(0.05f);
                _currentIndex--;
                if (_currentIndex < 0)
                    _currentIndex = lights.Length - 1;
            }
        }

        private void PlayAnim(long winValue)
        {
            string s = formulaText.text;
            // Keeps the current text as a prefix and appends the counter, which starts at 0.
            formulaText.text = $"{s} {SolreTec.GameUtils.FormatValue(0)}";

            lightImage.color = new Color(1, 1, 1, 0.5f);
            Path = EasingPath.EasingLinear(
                CPath.Create().Action(() =>
                {
                    Model.EventManager.Invoke("OnSoundManagerLoop", "balance_count");
                }), 1f, 0, 1, new CPathEasingAction((t) =>
                {
                    // The sprite is lit whenever t×7 is within 0.5 of an odd number, which gives
                    // four lit flashes over the run.
                    bool litBackground = Mathf.PingPong(Mathf.Clamp01(t) * 7f, 1) > 0.5f;
                    lightImage.sprite = litBackground ? lightsSprites[2] : lightsSprites[3];

                    // The score stays 0 for the first half and then rises linearly: at t = 0.75 it
                    // shows half of winValue.
                    float scoreT = Mathf.Clamp01((t - 0.5f) / 0.5f);
                    long score = (long)Mathf.Lerp(0, winValue, scoreT);
                    formulaText.text = $"{s} {SolreTec.GameUtils.FormatValue(score)}";
                }))
            .Action(() =>
            {
                Model.EventManager.Invoke("OnSoundManagerStop", "balance_count");
            });
            // PlayAnimWin chains onto the Path built just above, so the win pulse follows the
            // count-up.
            PlayAnimWin();
        }
        private void PlayAnimWin()
        {
            lightImage.color = new Color(1, 1, 1, 0.5f);
            // With no Path yet, a fresh one is started. Otherwise the pulse is appended after
            // whatever is queued.
            if (Path == null)
            {
                Path = CPath.Create();
            }

            EasingPath.EasingLinear(
                Path, time, 0f, 1, new CPathEasingAction((t) =>
                {
                    bool litBackground = Mathf.PingPong(Mathf.Clamp01(t) * 7f, 1) > 0.5f;
                    lightImage.sprite = litBackground ? lightsSprites[2] : lightsSprites[3];

                    // Fires once when progress passes starDelay. It plays a sound and spawns three
                    // stars at 0, 0.15 and 0.3 s.
                    if (t > starDelay && !_isStarShoot)
                    {
                        _isStarShoot = true;
                        Model.EventManager.Invoke("OnSoundManagerPlay", "balance_add");
                        for (int i = 0; i < 3; i++)
                        {
                            OnDelay(SpawnStar, 0.15f * i);
                        }
                    }
                    formulaText.transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
                    formulaText.color = gradient.Evaluate(t);
                }))
            .Action(() =>
            {
                _isStarShoot = false;
            });
        }

        private void SpawnStar()
        {
            // Flies from startPoint to the target given in Initialize, so it needs Initialize to
            // have run.
            _starPool.GetItem().Play(startPoint.position, _targetTransform.position);
        }

        private void ScaleTextLight()
        {
            if (Path == null)
            {
                Path = CPath.Create();
            }

            // A running win or count-up animation is never cut short by the idle pulse. The pulse
            // is simply skipped.
            if (Path.IsPlaying)
                return;

            EasingPath.EasingLinear(
                Path, 0.4f, 0f, 1, new CPathEasingAction((t) =>
                {
                    formulaText.transform.localScale = Vector3.one * scaleCurveLight.Evaluate(t);
                }));
        }

        private void SetDark(bool faderBack, bool faderText)
        {
            // Fades over 0.33 s: the foreground goes to 85% black or clear, and the text to
            // blackTextColor or white.
            _blackForeground.SetColor(0.33f, faderBack ? new Color(0f, 0f, 0f, 0.85f) : Color.clear, ZalmeNo.Tools.Anims.EEasingType.Linear, true);
            _textColor.SetColor(0.33f, faderText ? blackTextColor : Color.white, ZalmeNo.Tools.Anims.EEasingType.Linear, true);
        }
        #endregion

        private void ShowTooltip(int betCount, int betCost, int multi, long win)
        {
            // A zero or negative win shows the no-win text and plays no animation.
            if (win <= 0)
            {
                formulaText.text = Text.Get("app.fruit_slot.no_win");
                return;
            }
            // A negative betCount shows the lucky text. Otherwise the formula is shown; note that
            // multi comes second: 3 bets, multi 5, cost 10, win 150 give "3×5×10=150", with cost
            // and win formatted by FormatValue.
            formulaText.text = betCount < 0 ? Text.Get("app.fruit_slot.lucky") : $"{betCount}×{multi}×{SolreTec.GameUtils.FormatValue(betCost)}={SolreTec.GameUtils.FormatValue(win)}";
            PlayAnimWin();
        }
        private void OnPlayerStatusChanged()
        {
            // A missing status reads as Ready.
            var status = Model.Get(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.PlayerStatus.ToString()), EFruitPlayerStatus.Ready);
            ChangeState(status);
        }

        private void OnRiskGameActive()
        {
            if (RiskGame)
            {
                OffLights();
                ScaleTextLight();
                SetDark(false, false);
                formulaText.text = Text.Get("app.fruit_slot.risk_game");
            }
            else
            {
                // When the risk game ends, the panel falls back to the Ready look, whatever
                // PlayerStatus holds.
                ChangeState(EFruitPlayerStatus.Ready);
            }
        }
        private void ChangeState(EFruitPlayerStatus status)
        {
            // Status changes are ignored while the risk game owns the panel.
            if (RiskGame)
                return;
            switch (status)
            {
                case EFruitPlayerStatus.Play:
                    SetDark(false, false);
                    ScaleTextLight();
                    formulaText.text = Text.Get("app.fruit_slot.playing");
                    break;
                // Only Ready darkens both the background and the text.
                case EFruitPlayerStatus.Ready:
                    OffLights();
                    ScaleTextLight();
                    SetDark(true, true);
                    formulaText.text = Text.Get("app.fruit_slot.wait_bet");
                    break;
                case EFruitPlayerStatus.Wait:
                    OffLights();
                    ScaleTextLight();
                    SetDark(false, false);
                    formulaText.text = Text.Get("app.fruit_slot.wait_round");
                    break;
            }
        }
    }
}
