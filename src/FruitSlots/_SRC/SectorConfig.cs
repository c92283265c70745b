/*
 * Editor asset holding sector display settings: timings, animation curves for icon scale, glow and
 * shine, a shine gradient, sector colours, and the frame, background, lucky and sector sprites. It
 * has no logic of its own.
 */
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Model;

namespace FruitSlots._SRC
{
    [CreateAssetMenu(menuName = "EvleNor/SectorConfig", fileName = "SectorConfig")]
    public class SectorConfig : ScriptableObject
    {
        /// <summary>
        /// field: SerializeField serializes each auto-property's backing field, so the values are
        /// set in the inspector while other classes can only read them.
        /// </summary>
        [field: SerializeField] public float DarkenIdleTime { get; private set; }
        [field: SerializeField] public float HighlightIdleTime { get; private set; }
        
        [field: SerializeField] public float Time { get; private set; }
        [field: SerializeField] public float WinTime { get; private set; }
        /// <summary>
        /// The curves and gradient are only stored here; this asset never evaluates them.
        /// </summary>
        [field: SerializeField] public AnimationCurve IconScale { get; private set; }
        [field: SerializeField] public AnimationCurve IconScaleIdleAnim { get; private set; }
        [field: SerializeField] public AnimationCurve WinIconScale { get; private set; }
        [field: SerializeField] public AnimationCurve HighlightGlowEffect { get; private set; }
        [field: SerializeField] public AnimationCurve HighlightIdleGlowEffect { get; private set; }
        [field: SerializeField] public AnimationCurve ShineLocation { get; private set; }
        [field: SerializeField] public Gradient ShineColor { get; private set; }
        [field: SerializeField] public Color DefaultSectorColor { get; private set; }
        [field: SerializeField] public Color HighlightSectorColor { get; private set; }
        [field: SerializeField] public Sprite NormalFrame { get; private set; }
        [field: SerializeField] public Sprite NormalBackground { get; private set; }
        /// <summary>
        /// Lucky sprites come in blue and purple pairs, with a back sprite and a win sprite for
        /// each colour.
        /// </summary>
        [field: SerializeField] public Sprite BlueLuckyBack { get; private set; }
        [field: SerializeField] public Sprite BlueLuckyWin { get; private set; }
        [field: SerializeField] public Sprite PurpleLuckyBack { get; private set; }
        [field: SerializeField] public Sprite PurpleLuckyWin { get; private set; }
        [field: SerializeField] public Sprite WinBackground { get; private set; }
        [field: SerializeField] public Sprite WinFrame { get; private set; }
        [field: SerializeField] public Sprite[] SectorSprites { get; private set; }
    }
}
