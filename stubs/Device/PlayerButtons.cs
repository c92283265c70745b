// Stand-in for a player's buttons on the cabinet (a device): a typed press becomes that player's button events.
using SolreTec.Common.Device;
using UnityEngine;

namespace FruitSlots.Example
{
    public class PlayerButtons : APlayerDevice
    {
        private ECustomInputCode _held;
        private float _releaseAt = -1;

        // Presses the button and releases it after `seconds` of the frame clock (0: on the next frame).
        public void Press(ECustomInputCode code, float seconds = 0)
        {
            Report(code, true);
            _held = code;
            _releaseAt = Time.time + seconds;
        }

        private void Update()
        {
            if (_releaseAt < 0 || Time.time < _releaseAt)
                return;

            _releaseAt = -1;
            Report(_held, false);
        }
    }
}
