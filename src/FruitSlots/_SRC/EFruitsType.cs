/*
 * Reel symbols; the value indexes sprites and equals bet sector id minus one.
 */
namespace FruitSlots._SRC
{
    public enum EFruitsType
    {
        Cherry,
        Orange,
        Banana,
        Bell,
        Watermelon,
        Grapes,
        Triple,
        Bar,
        BlueLucky,
        PurpleLucky
    }
}
