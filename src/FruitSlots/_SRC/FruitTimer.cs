/*
 * Timer text is the value rounded to a whole number; zero renders as an empty string.
 */
using RocketGame.UI;

namespace FruitSlots._SRC
{
    public class FruitTimer : SimpleTimer
    {
        protected override string GetFormatNumString(double value)
        {
            return string.Format("{0:##}", value);
        }
    }
}
