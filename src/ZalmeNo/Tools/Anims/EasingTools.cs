/*
 * Maps an easing type to an easing function; every type gives EasingPath.EasingLinear, Linear
 * being the enum's only member.
 */
using ZalmeNo.Path;

namespace ZalmeNo.Tools.Anims
{
    public enum EEasingType
    {
        Linear
    }

    public static class EasingTools
    {
        public delegate CPath EasingFunction(CPath path, float time, float from, float to, CPathEasingAction action);

        public static EasingFunction GetEasingFunc(EEasingType type)
        {
            return EasingPath.EasingLinear;
        }
    }
}
