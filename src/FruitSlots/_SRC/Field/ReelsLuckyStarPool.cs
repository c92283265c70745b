/*
 * A pool of StarController objects; all its behaviour comes from APool.
 */
using SolreTec.Common.Tools.Pool;

namespace FruitSlots._SRC.Field
{
    public class ReelsLuckyStarPool : APool<StarController>
    {
    }
}
