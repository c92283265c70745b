/*
 * Lays out the active tooltips over the anchor points, and looks tooltips up by a 1-based player
 * index.
 */
using UnityEngine;

namespace FruitSlots._SRC
{

    public class TooltipsList : MonoBehaviour
    {
        [SerializeField] private Transform[] _anchors;
        [SerializeField] private TooltipController[] _tooltipControllers;
        #region Methods

        /// <summary>
        /// Active tooltips fill the anchors in array order, skipping inactive ones, so there must
        /// be at least as many anchors as active tooltips.
        /// </summary>
        public void RefreshList()
        {
            int selected = 0;
            for (int i = 0; i < _tooltipControllers.Length; i++)
            {
                if (_tooltipControllers[i].gameObject.activeSelf)
                {
                    _tooltipControllers[i].transform.position = _anchors[selected].position;
                    selected++;
                }
            }
        }
        public TooltipController GetTooltip(int index)
        {
            // The index is 1-based: index 1 returns the first controller.
            return _tooltipControllers[index - 1];
        }

        #endregion
    }
}
