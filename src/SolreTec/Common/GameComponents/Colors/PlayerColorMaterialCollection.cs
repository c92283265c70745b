/*
 * An asset that maps player color types to Materials. Like the color collection, an empty list is
 * seeded with one null entry per enum value, with None last, so each slot stays empty until it is
 * assigned in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    [CreateAssetMenu(menuName = "ZalmeNo/Players/PlayerColorMaterialCollection", fileName = "PlayerColorMaterialCollection")]
    public class PlayerColorMaterialCollection: ScriptableObject
    {
        [SerializeField]
        private List<PlayerColorData<Material>> _items;

        public void Awake()
        {
            if (_items != null && _items.Count != 0)
                return;
            
            _items = new List<PlayerColorData<Material>>();
            foreach (var colorType in Enum.GetValues(typeof(EPlayerColor)))
            {
                if ((EPlayerColor)colorType != EPlayerColor.None)
                {
                    _items.Add(new PlayerColorData<Material>((EPlayerColor)colorType, null));
                }
            }
            _items.Add(new PlayerColorData<Material>(EPlayerColor.None, null));
        }
        
        [CanBeNull]
        public Material GetMaterial(int playerIndex)
        {
            // The index is turned into a color type and the first matching entry's material is
            // returned; the result is null if nothing matches or the slot is unassigned.
            return _items.FirstOrDefault(c => c.Type == DeviceUtils.GetPlayerColorAtIndex(playerIndex))?.Data;
        }
        
        public Material GetMaterial(APlayerDevice device)
        {
            // A null device counts as index 0, and a null result falls back to the index-0
            // material; for example, a device at index 3 with no material gets index 0's.
            return GetMaterial(device?.PlayerIndex ?? 0) ?? GetMaterial(0);
        }
    }
}
