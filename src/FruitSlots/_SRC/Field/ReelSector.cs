/*
 * One reel cell. Initialize sets its fruit, icon and multiplier label, then resets the cell to its
 * normal look. Light animations fade the background colour between the config's default and
 * highlight colours. PlayWinEffect switches to win art at full light and blocks later light
 * animations until ResetThis or Initialize clears the win flag. Player marks follow a set of
 * player ids.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Base;
using ZalmeNo.Path;

namespace FruitSlots._SRC.Field
{
    public class ReelSector : MonoBehaviourLight
    {
        [SerializeField] private SectorConfig _config;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _background;
        [SerializeField] private Image _frame;
        [SerializeField] private TMP_Text _multiText;
        [SerializeField] private Image[] _playerMarks;

        /// <summary>
        /// A set, so adding a player twice or removing one that was never added changes nothing.
        /// </summary>
        private readonly HashSet<int> _players = new HashSet<int>();
        private bool _isWin;

        public EFruitsType CurrentType { get; private set; }

        public void Initialize(EFruitsType type, int multi)
        {
            CurrentType = type;
            var sprites = _config.SectorSprites;
            // A missing sprite array or an out-of-range type leaves the previous icon in place.
            if (sprites != null && (int)type < sprites.Length)
            {
                _icon.sprite = sprites[(int)type];
            }
            // A multiplier of 0 or less shows no label; 3 shows "x3".
            _multiText.text = multi > 0 ? $"x{multi}" : string.Empty;
            ResetThis();
        }

        public void AddPlayer(int id)
        {
            _players.Add(id);
            RefreshMarks();
        }

        public void RemovePlayer(int id)
        {
            _players.Remove(id);
            RefreshMarks();
        }

        public void ResetThis()
        {
            _isWin = false;
            Path = null;
            _background.sprite = ByType(_config.NormalBackground, _config.BlueLuckyBack, _config.PurpleLuckyBack);
            _frame.sprite = _config.NormalFrame;
            SetLight(0);
        }

        public void PlayLight()
        {
            if (_isWin) return;
            // Fades from full highlight back to the default colour over the config's Time.
            Path = CPath.Create().EasingLinear(_config.Time, 1, 0, SetLight);
        }

        public void PlayWinEffect()
        {
            _isWin = true;
            Path = null;
            _background.sprite = ByType(_config.WinBackground, _config.BlueLuckyWin, _config.PurpleLuckyWin);
            _frame.sprite = _config.WinFrame;
            SetLight(1);
        }

        public void PlayIdleLight(float open, float close)
        {
            if (_isWin) return;
            // Lights up over open seconds, then fades out over close seconds.
            Path = CPath.Create()
                .EasingLinear(open, 0, 1, SetLight)
                .EasingLinear(close, 1, 0, SetLight);
        }

        private void SetLight(float t)
        {
            _background.color = Color.Lerp(_config.DefaultSectorColor, _config.HighlightSectorColor, t);
        }

        private Sprite ByType(Sprite normal, Sprite blueLucky, Sprite purpleLucky)
        {
            return CurrentType == EFruitsType.BlueLucky ? blueLucky : CurrentType == EFruitsType.PurpleLucky ? purpleLucky : normal;
        }

        private void RefreshMarks()
        {
            for (int i = 0; _playerMarks != null && i < _playerMarks.Length; i++)
            {
                // Mark i shows for player i + 1, so player 3 lights _playerMarks[2].
                _playerMarks[i].enabled = _players.Contains(i + 1);
            }
        }
    }
}
