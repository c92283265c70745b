/*
 * Blinks a frame image. Show schedules count on/off cycles on a fresh path, Hide clears the path
 * and turns the image off, and Start hides it at launch.
 */
using ZalmeNo.Base;
using ZalmeNo.Path;
using UnityEngine.UI;
using UnityEngine;

namespace ZalmeNo.Game
{
    public class PlayerFrame : MonoBehaviourLight
    {
        public Image frame;
        public float hideTime = 0.1f;
        public int count = 3;
        private void Start()
        {
            Hide();
        }

        public virtual void Show()
        {
            Path = CPath.Create();
            // With count 3 and hideTime 0.1, the image is on 0.1 s and off 0.1 s three times, 0.6
            // s in all, and ends disabled.
            for (int i = 0; i < count; i++)
            {
                Path.Wait(hideTime).Action(() => { frame.enabled = true; });
                Path.Wait(hideTime).Action(() => { frame.enabled = false; });
            }
        }

        public virtual void Hide()
        {
            Path = null;
            frame.enabled = false;
        }
    }
}
