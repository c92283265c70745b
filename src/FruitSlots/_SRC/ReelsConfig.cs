/*
 * Editor asset holding reel settings, namely spin rotation time, icon sprites and a deceleration
 * curve; it has no logic of its own.
 */
using ZalmeNo.Base;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC
{
    [CreateAssetMenu(menuName = "EvleNor/FieldConfig", fileName = "FieldConfig")]
    public class ReelsConfig : ScriptableObject
    {
        [SerializeField] public float rotationTime;
        [SerializeField] public Sprite[] iconSprites;
        [SerializeField] public AnimationCurve deceleration;
    }
}
