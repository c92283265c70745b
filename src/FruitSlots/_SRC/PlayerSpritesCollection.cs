/*
 * Asset that maps each player colour to a sprite array and looks up the array for a player index
 * or a device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Colors;
using UnityEngine;

namespace FruitSlots._SRC
{
    [CreateAssetMenu(menuName = "EvleNor/Players/PlayerColorSpritesCollection", fileName = "PlayerColorSpritesCollection")]
    public class PlayerSpritesCollection : ScriptableObject
    {
        [SerializeField] private List<PlayerColorData<Sprite[]>> _items;

        public void Awake()
        {
            // An empty asset is seeded with one entry per EPlayerColor, with None placed last and
            // every entry's sprites left null.
            if(_items == null || _items.Count == 0)
            {
                _items = new List<PlayerColorData<Sprite[]>>();
                foreach (var c in Enum.GetValues(typeof(EPlayerColor)))
                {
                    if((EPlayerColor)c != EPlayerColor.None)
                    {
                        _items.Add(new PlayerColorData<Sprite[]>((EPlayerColor)c, null));
                    }                    
                }
                _items.Add(new PlayerColorData<Sprite[]>(EPlayerColor.None, null));
            }
        }
        
        public Sprite[] GetSprite(int playerIndex)
        {
            var item = _items.FirstOrDefault(
                c => c.Type == DeviceUtils.GetPlayerColorAtIndex(playerIndex));
            return item?.Data;
        }

        /// <summary>
        /// A null device returns def; a device whose colour has no entry or no sprites still
        /// returns null, not def.
        /// </summary>
        public Sprite[] GetSprite(APlayerDevice device, Sprite[] def = null)
        {
            return device != null ? GetSprite(device.PlayerIndex) : def;
        }
    }
}
