// Stand-in for a player's buttons on the cabinet (a device): a typed press becomes that player's button events.
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using UnityEngine;

namespace FruitSlots.Example
{
    public class PlayerButtons : APlayerDevice
    {
        private readonly Dictionary<ECustomInputCode, float> _releaseAt = new Dictionary<ECustomInputCode, float>();

        // Presses the button and releases it after `seconds` of the frame clock (0: on the next frame), whatever else is pressed meanwhile.
        public void Press(ECustomInputCode code, float seconds = 0)
        {
            Report(code, true);
            _releaseAt[code] = Time.time + seconds;
        }

        private void Update()
        {
            foreach (ECustomInputCode code in _releaseAt.Where(h => Time.time >= h.Value).Select(h => h.Key).ToList())
            {
                _releaseAt.Remove(code);
                Report(code, false);
            }
        }
    }
}
