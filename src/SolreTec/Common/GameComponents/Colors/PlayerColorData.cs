/*
 * A serializable pair of a player color type and a payload of type T. It is the element type of
 * the color, material and sprite collections, and its fields are set only by the constructor or by
 * Unity serialization.
 */
using System;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    [Serializable]
    public class PlayerColorData<T>
    {
        [SerializeField]
        protected EPlayerColor _type;
        [SerializeField]
        protected T _data;

        public EPlayerColor Type => _type;
        public T Data => _data;
        
        public PlayerColorData() {}

        public PlayerColorData(EPlayerColor type, T data)
        {
            _type = type;
            _data = data;
        }
        
    }
}
