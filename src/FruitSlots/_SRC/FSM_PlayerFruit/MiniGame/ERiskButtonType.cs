/*
 * Double-game buttons; each value is the button's sector id, as Scene casts them.
 */
namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    public enum ERiskButtonType
    {
        Half = 111,
        Double = 112,
        Red = 113,
        Black = 114,
        BackToCurrentWin = 115
    }
}
