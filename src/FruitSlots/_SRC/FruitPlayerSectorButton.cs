/*
 * Button variant of FruitPlayerSector that maps its state hooks onto three animations: a click
 * animation, an active highlight and a disabled overlay.
 */
using FruitSlots._SRC.Sectors;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Model;
using ZalmeNo.Tools.Anims.VFX;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Base;

namespace FruitSlots._SRC
{
    public class FruitPlayerSectorButton : FruitPlayerSector
    {
        [SerializeField] private AxAnim _clickAnim;
        [SerializeField] private AxAnim _activeAnim;
        [SerializeField] private AxAnim _disableObj;
        
        protected override void PlayClick()
        {
            _clickAnim.Play();
        }

        protected override void SetInactiveState()
        {
            _activeAnim.Stop();
            _disableObj.Play();
        }

        protected override void SetActiveState()
        {
            // In the active state the highlight shows only if this sector is already selected; the
            // disabled overlay is removed either way.
            if(IsAlreadySelect)
                _activeAnim.Play();
            else
                _activeAnim.Stop();
            
            _disableObj.Stop();
        }

        protected override void SetSelector(bool isEnable)
        {
            base.SetSelector(isEnable);
            // The selector toggles the highlight only while the sector is active, so an inactive
            // sector keeps it stopped.
            if (IsAlreadyActive)
            {
                if (isEnable)
                {
                    _activeAnim.Play();
                }
                else
                {
                    _activeAnim.Stop();
                }
            }
        }
    }
}
