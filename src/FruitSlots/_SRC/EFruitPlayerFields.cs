/*
 * Six player field keys, numbered 0 to 5 in the order listed.
 */
namespace FruitSlots._SRC
{
    public enum EFruitPlayerFields
    {
        PlayerStatus,
        RiskGameActive,
        SelectSector,
        ActiveSectors,
        Win,
        PlayerBets
    }
}
