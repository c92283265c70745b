using System;

namespace SolreTec.Common.SingleGames
{
    // A button of a player: whether it is held, and since when.
    public class LongPress
    {
        private DateTime _pressTime;

        public bool IsPressed { get; private set; }

        public bool CheckPressTime(int ms) => IsPressed && DateTime.Now.Subtract(_pressTime).TotalMilliseconds >= ms;

        public void Set(bool pressed)
        {
            if (pressed && !IsPressed)
                _pressTime = DateTime.Now;
            IsPressed = pressed;
        }

        public void Restart()
        {
            _pressTime = DateTime.Now;
        }
    }
}
