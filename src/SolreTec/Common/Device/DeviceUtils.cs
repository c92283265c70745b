namespace SolreTec.Common.Device
{
    public static class DeviceUtils
    {
        // Places 1..5 have the colours in order; any other index has none.
        public static EPlayerColor GetPlayerColorAtIndex(int index)
        {
            return index >= 1 && index <= 5 ? (EPlayerColor)index : EPlayerColor.None;
        }
    }
}
