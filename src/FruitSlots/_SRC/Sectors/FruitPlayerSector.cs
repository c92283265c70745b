/*
 * Base view for one sector on a player's board. It follows the model's SelectSector and
 * ActiveSectors fields for its Index and compares them with its own _sectorId. Subclasses supply
 * the active, inactive and click visuals. The selector animation is handled here.
 */
using SolreTec.Common.Tools.Indexing;
using ZalmeNo;
using ZalmeNo.Model;
using ZalmeNo.Tools;
using ZalmeNo.Tools.Anims.VFX;
using System.Collections.Generic;
using UnityEngine;

namespace FruitSlots._SRC.Sectors
{
    public abstract class FruitPlayerSector : AIndexedBinder
    {
        [SerializeField] private int _sectorId = 0;
        [SerializeField] private AxAnim _selectorEnable;

        #region Fields

        /// <summary>
        /// These flags make the handlers act only on real transitions, so repeated change events
        /// replay nothing.
        /// </summary>
        private bool _isAlreadyActive = false;
        private bool _isAlreadySelect = false;
        
        #endregion

        #region Properties

        public bool IsAlreadyActive => _isAlreadyActive;
        public bool IsAlreadySelect => _isAlreadySelect;
        public int SectorId => _sectorId;

        #endregion

        #region Methods

        #region Binding

        protected override void Bind()
        {
            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.SelectSector.ToString())), OnSelectSectorChanged);
            Model.EventManager.AddAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.ActiveSectors.ToString())), OnActiveSectorsChanged);

            Model.EventManager.AddAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.ClickSector.ToString()), OnClickSector);

            // Syncs with the current model right after subscribing. Both flags start false, so a
            // sector that starts inactive and unselected triggers no visual call here.
            OnSelectSectorChanged();
            OnActiveSectorsChanged();
        }

        protected override void Unbind()
        {
            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.SelectSector.ToString())), OnSelectSectorChanged);
            Model.EventManager.RemoveAction(Constants.OnChanged(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.ActiveSectors.ToString())), OnActiveSectorsChanged);

            Model.EventManager.RemoveAction<int>(SolreTec.CommonUtils.Event(Index, EFruitPlayerEvents.ClickSector.ToString()), OnClickSector);
        }

        #endregion

        private void OnSelectSectorChanged()
        {
            // A missing field reads as -1, so no sector counts as selected unless its id is -1.
            bool newIsSelect = Model.GetInt(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.SelectSector.ToString()), -1) == _sectorId;
            if (newIsSelect != _isAlreadySelect)
            {
                _isAlreadySelect = newIsSelect;
                SetSelector(newIsSelect);
            }
        }
        
        private void OnActiveSectorsChanged()
        {
            // A missing list reads as empty, so every sector becomes inactive.
            var list = Model.GetList<int>(SolreTec.CommonUtils.Field(Index, EFruitPlayerFields.ActiveSectors.ToString()), new List<int>());
            bool newIsActive = list.Contains(_sectorId);
            if (newIsActive != _isAlreadyActive)
            {
                _isAlreadyActive = newIsActive;
                if (newIsActive)
                {
                    SetActiveState();
                }
                else
                {
                    SetInactiveState();
                }
            }
        }
        
        private void OnClickSector(int sector)
        {
            // The click event is broadcast to all sectors of this player, and each one ignores ids
            // that are not its own.
            if (sector != _sectorId)
                return;

            // Clicks on an inactive sector play nothing.
            if (_isAlreadyActive)
            {
                PlayClick();
            }
        }
        
        /// <summary>
        /// Virtual so that subclasses can replace the selector visual. The default plays or stops
        /// _selectorEnable.
        /// </summary>
        protected virtual void SetSelector(bool isEnable)
        {
            if (isEnable)
            {
                _selectorEnable.Play();
            }
            else
            {
                _selectorEnable.Stop();
            }
        }

        #endregion

        #region Abstraction

        protected abstract void PlayClick();
        protected abstract void SetInactiveState();
        protected abstract void SetActiveState();

        #endregion
    }
}
