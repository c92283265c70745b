/*
 * Abstract color read and write, so animators can drive any component's color.
 */
using UnityEngine;

namespace ZalmeNo.Games.Common.Tools
{
    public abstract class AColorSetter : MonoBehaviour
    {
        public abstract Color GetColor();

        public abstract Color SetColor(Color color);
    }
}
