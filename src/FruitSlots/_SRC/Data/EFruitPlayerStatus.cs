/*
 * Six player statuses; Unknown comes first, so it is the zero (default) value.
 */
namespace FruitSlots._SRC.Data
{
    public enum EFruitPlayerStatus
    {
        Unknown,
        Ready,
        Wait,
        Play,
        Win,
        Lose
    }
}
