/*
 * Builds change-event names: OnChanged("Win") gives "OnWinChanged".
 */
namespace ZalmeNo.Tools
{
    public static class Constants
    {
        public static string OnChanged(string key)
        {
            return $"On{key}Changed";
        }
    }
}
