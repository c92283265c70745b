/*
 * The base for per-player popups: it writes a title and a value into two text fields and activates
 * the object. Subclasses override Show to add animation and to hide themselves later.
 */
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Stats;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using TMPro;
using UnityEngine;

namespace SolreTec.Common.GameComponents.GameEvent.Popup
{
    public abstract class APlayerPopup : MonoBehaviourLight
    {
        [SerializeField]
        protected TMP_Text tTitle;
        [SerializeField]
        protected TMP_Text tValue;
        [SerializeField]
        protected EGameEventType popupType;

        /// <summary>
        /// The controller picks the popup to show by comparing this type with the queued message's
        /// type.
        /// </summary>
        public EGameEventType PopupType => popupType;

        public virtual void Show(string title, string value, int playerIndex)
        {
            tTitle.text = title;
            tValue.text = value;

            gameObject.SetActive(true);
        }
    }
}
