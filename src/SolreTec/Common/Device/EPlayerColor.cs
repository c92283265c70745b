/*
 * Seat colours; values 1 to 5 match the place indexes, and None is 0.
 */
namespace SolreTec.Common.Device
{
    public enum EPlayerColor
    {
        None,
        Red,
        Green,
        Blue,
        Yellow,
        Purple
    }
}
