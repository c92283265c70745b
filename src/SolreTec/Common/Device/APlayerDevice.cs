using System;
using UnityEngine;

namespace SolreTec.Common.Device
{
    // A player's buttons: reports (code, pressed) for each press and release.
    public abstract class APlayerDevice : MonoBehaviour
    {
        public int PlayerIndex;

        public event Action<ECustomInputCode, bool> OnInput;

        protected void Report(ECustomInputCode code, bool pressed)
        {
            OnInput?.Invoke(code, pressed);
        }
    }
}
