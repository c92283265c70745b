/*
 * Round phases; SimpleTimer counts down only during Bet, and Unknown is the default.
 */
namespace FruitSlots._SRC.Data
{
    public enum EFruitGameStatus
    {
        Unknown,
        Bet,
        PlayStart,
        PlayStop,
        Win
    }
}
