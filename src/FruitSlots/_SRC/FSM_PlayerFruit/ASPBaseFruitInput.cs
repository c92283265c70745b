/*
 * Base input state for a fruit player. It keeps a cursor over an array of selectable sector ids
 * and moves that cursor with throttled scroll input. Select wraps the index, turns it into a
 * sector id and publishes that id through SelectSector. CheckScroll reaches Select through
 * SelectWithCheckSkip, and the shared _lastInput timestamp allows only one step per 200 ms.
 * SetNewSelectableArray swaps the array and keeps the cursor on the same sector where it can.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Utils;
using System;
using System.Linq;
using UnityEngine;
namespace FruitSlots._SRC.FSM_PlayerFruit
{
    public abstract class ASPBaseFruitInput : AStatePlayerBaseFruit
    {
        protected int CurrentSector = 0;
        protected int CurrentSelectIndex = 0;
        protected int[] SelectableSectors = Array.Empty<int>();
        /// <summary>
        /// When set, the next scroll step re-applies the current selection instead of moving, and
        /// the flag is then cleared.
        /// </summary>
        protected bool NeedSkipStep = false;

        #region LocalFields
        /// <summary>
        /// Starts at construction time, so the first scroll is also held back until the interval
        /// has passed.
        /// </summary>
        private DateTime _lastInput = DateTime.Now;

        #endregion

        public ASPBaseFruitInput(int playerIndex) : base(playerIndex)
        {
        }

        #region SelectActions

        protected virtual void Select(int index, bool hard = false)
        {
            // Without hard, picking the current index again does nothing. With hard, CurrentSector
            // and SelectSector are recomputed, for example after the array was replaced.
            if (index == CurrentSelectIndex && !hard)
                return;
            // Out-of-range indices wrap around: with 4 sectors, index 4 becomes 0 and -1 becomes
            // 3.
            CurrentSelectIndex = index >= SelectableSectors.Length ? 0 : index < 0 ? SelectableSectors.Length - 1 : index;
            // With an empty array and index 0, the sector resolves to -1.
            CurrentSector = CurrentSelectIndex >= SelectableSectors.Length ? -1 : SelectableSectors[CurrentSelectIndex];
            SelectSector = CurrentSector;
        }

        protected void SelectBySector(int sector, int def = 0, bool hard = false)
        {
            Select(GetIndexBySector(sector, def), hard);
        }

        protected void SetActiveToSelected(int selected)
        {
            // Only a positive sector id that is selectable and not yet active gets switched on.
            if (selected > 0 && !ActiveSectors.Contains(selected) && SelectableSectors.Contains(selected))
            {
                ChangeSectorActive(selected, true);
            }
        }
        #endregion

        protected int GetIndexBySector(int sector, int def = 0)
        {
            if (!SelectableSectors.Contains(sector))
            {
                // A sector that is not in the array maps to def, so a stale id falls back to that
                // index.
                return def;
            }
            return StaticUtils.IndexOf(SelectableSectors, sector);
        }

        protected bool CheckAvailableInput(float mls)
        {
            return DateTime.Now.Subtract(_lastInput).TotalMilliseconds >= mls;
        }

        protected void SetInputTime()
        {
            _lastInput = DateTime.Now;
        }

        protected bool CheckScroll(ECustomInputCode key, bool value)
        {
            // A true value, or a call within 200 ms of the last accepted step, is not handled and
            // returns false.
            if (value || !CheckAvailableInput(200))
                return false;
            switch (key)
            {
                case ECustomInputCode.ScrollMoveDown:
                    _lastInput = DateTime.Now;
                    SelectWithCheckSkip(CurrentSelectIndex + 1);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    return true;
                case ECustomInputCode.ScrollMoveUp:
                    _lastInput = DateTime.Now;
                    SelectWithCheckSkip(CurrentSelectIndex - 1);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    return true;
            }
            return false;
        }

        protected void SetNewSelectableArray(int[] array)
        {
            // Re-points the index only when the current sector is in both arrays. Otherwise the
            // old index is kept, and CurrentSector is not recomputed until the next Select.
            if (SelectableSectors.Contains(CurrentSector) && array.Contains(CurrentSector))
            {
                CurrentSelectIndex = StaticUtils.IndexOf(array, CurrentSector);
            }
            SelectableSectors = array;
        }

        private void SelectWithCheckSkip(int next)
        {
            if (NeedSkipStep)
            {
                NeedSkipStep = false;
                Select(CurrentSelectIndex, true);
                return;
            }
            Select(next);
        }
    }
}
