/*
 * A ScriptableObject asset that maps each player color type to a Color, looked up by type, by
 * player index or by device. When the serialized list is empty, Awake fills it with one white
 * entry per enum value and puts None last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    [CreateAssetMenu(menuName = "ZalmeNo/Players/PlayerColorCollection", fileName = "PlayerColorCollection")]
    public class PlayerColorCollection: ScriptableObject
    {
        [SerializeField]
        private List<PlayerColorData<Color>> _items;
        
        public void Awake()
        {
            // A non-empty serialized list means the asset already holds entries, so seeding is
            // skipped and the edited colors are kept.
            if (_items != null && _items.Count != 0)
                return;
            
            _items = new List<PlayerColorData<Color>>();
            foreach (var colorType in Enum.GetValues(typeof(EPlayerColor)))
            {
                if ((EPlayerColor)colorType != EPlayerColor.None)
                    _items.Add(new PlayerColorData<Color>((EPlayerColor)colorType, Color.white));
            }
            // None is appended after the loop so it always ends up as the last entry.
            _items.Add(new PlayerColorData<Color>(EPlayerColor.None, Color.white));
        }

        public Color GetColor(EPlayerColor colorType)
        {
            // Takes the first entry whose type matches; if none matches, the null-conditional
            // gives null and white is returned.
            return _items.FirstOrDefault(c => c.Type == colorType)?.Data ?? Color.white;
        }
        
        public Color GetColor(int playerIndex)
        {
            return GetColor(DeviceUtils.GetPlayerColorAtIndex(playerIndex));
        }
        
        public Color GetColor(APlayerDevice device)
        {
            // A null device falls back to white without looking in the list.
            return device != null? GetColor(device.PlayerIndex) : Color.white;
        }
    }
}
