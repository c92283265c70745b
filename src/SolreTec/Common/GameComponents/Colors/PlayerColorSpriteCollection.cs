/*
 * An asset that maps player color types to Sprites. Awake seeds an empty list with a null slot per
 * enum value, with None last, and the lookups return the matching sprite by player index or by
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    [CreateAssetMenu(menuName = "ZalmeNo/Players/PlayerColorSpriteCollection", fileName = "PlayerColorSpriteCollection")]
    public class PlayerColorSpriteCollection: ScriptableObject
    {
        [SerializeField]
        private List<PlayerColorData<Sprite>> _items;
        
        public void Awake()
        {
            if (_items != null && _items.Count != 0)
                return;
            
            _items = new List<PlayerColorData<Sprite>>();
            foreach (var colorType in Enum.GetValues(typeof(EPlayerColor)))
            {
                if ((EPlayerColor)colorType != EPlayerColor.None)
                {
                    _items.Add(new PlayerColorData<Sprite>((EPlayerColor)colorType,null));
                }
            }
            _items.Add(new PlayerColorData<Sprite>(EPlayerColor.None, null));
        }
        
        public Sprite GetSprite(int playerIndex)
        {
            // Returns null if no entry matches or the slot has no sprite; unlike the material
            // lookup, there is no fallback to index 0.
            return _items.FirstOrDefault(c => c.Type == DeviceUtils.GetPlayerColorAtIndex(playerIndex))?.Data;
        }
        
        public Sprite GetSprite(APlayerDevice device, Sprite def = null)
        {
            // Only a null device returns the caller's def; a device whose slot is empty still gets
            // null, not def.
            return device != null? GetSprite(device.PlayerIndex) : def;
        }
    }
}
