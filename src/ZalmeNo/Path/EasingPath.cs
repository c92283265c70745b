/*
 * Adapter that runs CPath.EasingLinear with a CPathEasingAction in place of an Action<float>.
 */
namespace ZalmeNo.Path
{
    public static class EasingPath
    {
        public static CPath EasingLinear(CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return path.EasingLinear(time, from, to, t => action(t));
        }
    }
}
