using UnityEngine;

namespace ZalmeNo.Tools.Anims.VFX
{
    // An animation that a scene sets up; plainly, it shows and hides its object.
    public class AxAnim : MonoBehaviour
    {
        public bool IsPlaying => gameObject.activeSelf;

        public void Play()
        {
            gameObject.SetActive(true);
        }

        public void Stop()
        {
            gameObject.SetActive(false);
        }

        public void ResetThis()
        {
            Stop();
        }
    }
}
