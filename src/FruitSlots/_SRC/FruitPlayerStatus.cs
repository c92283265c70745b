/*
 * Shows one group of status panels at a time with a fade. Each entry in _items covers a list of
 * statuses, and SetPlayerStatus picks the first entry whose list holds the requested status. A
 * single path fades out with _closeAnim, swaps the panels, then fades in with _openAnim; both
 * fades drive the curve input from 0 to 1 over _timeAnim, so the curves decide the alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Base;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Tools.Anims.VFX;
using FruitSlots._SRC.Data;
using ZalmeNo.Path;

namespace FruitSlots._SRC
{
    public class FruitPlayerStatus : MonoBehaviourLight, IFruitPlayerStatusSubscriber
    {
        [SerializeField] private List<FruitPlayerStatusData> _items;
        [SerializeField] private AnimationCurve _openAnim;
        [SerializeField] private AnimationCurve _closeAnim;
        [SerializeField] private float _timeAnim;
        [SerializeField] private CanvasGroup _alpha;
        
        /// <summary>
        /// Holds the list of the group now shown and is compared by reference; it starts as an
        /// empty list, not null, so the first change still runs the close fade.
        /// </summary>
        private List<EFruitPlayerStatus> _currentTypes = new List<EFruitPlayerStatus>();
        
        [Serializable]
        private class FruitPlayerStatusData
        {
            public List<EFruitPlayerStatus> types;
            public GameObject panel;
            public Image image;
            public Color color;
            public AxAnim anim;

            public void Open()
            {
                panel.SetActive(true);
                anim.Play();
                image.color = color;
            }

            public void Close()
            {
                panel.SetActive(false);
                anim.Stop();
            }
        }

        public void SetPlayerStatus(EFruitPlayerStatus panelType)
        {
            var newTypes = _items.FirstOrDefault(t => t.types.Contains(panelType))?.types;
            // A status from the same group as the current one changes nothing, since the group
            // list reference is the same.
            if (_currentTypes == newTypes) return;

            Path = CPath.Create();
            if (_currentTypes != null)
            {
                AnimClose();
            }
            Path.Action((() =>
            {
                OpenPanel(panelType);
            }));
            // If no entry covers the status, OpenPanel closes every panel and no fade-in follows.
            if (newTypes != null)
            {
                AnimOpen();
            }

            _currentTypes = newTypes;
        }

        private void OpenPanel(EFruitPlayerStatus panelType)
        {
            foreach (FruitPlayerStatusData item in _items)
            {
                item.Close();
            }

            foreach (FruitPlayerStatusData item in _items)
            {
                if (item.types.Contains(panelType))
                {
                    item.Open();
                }
            }
        }
        
        private void AnimOpen()
        {
            Path.EasingLinear(_timeAnim, 0, 1, f => { SetAlpha(_openAnim.Evaluate(f)); });
        }
        
        private void AnimClose()
        {
            Path.EasingLinear(_timeAnim, 0, 1, f => { SetAlpha(_closeAnim.Evaluate(f)); });
        }

        private void SetAlpha(float value)
        {
            this._alpha.alpha = value;
        }
    }
}
