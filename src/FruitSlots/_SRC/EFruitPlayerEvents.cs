/*
 * Four player event keys, numbered 0 to 3 in the order listed.
 */
namespace FruitSlots._SRC
{
    public enum EFruitPlayerEvents
    {
        ShowTooltip,
        ClickSector,
        DoubleTargetValue,
        SetDoubleValue
    }
}
