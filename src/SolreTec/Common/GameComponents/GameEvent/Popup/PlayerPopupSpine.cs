/*
 * A popup animated by a Spine SkeletonGraphic. Show plays the open clip after clearing track 0,
 * loops idle, then plays close with the stop sound and finally deactivates the object. The
 * skeleton is reset to its setup pose whenever the object is disabled, so the next open starts
 * from a clean pose.
 */
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using Spine.Unity;
using UnityEngine;

namespace SolreTec.Common.GameComponents.GameEvent.Popup
{
    public class PlayerPopupSpine : APlayerPopup
    {
        [SerializeField]
        private string animOpen = "open";
        [SerializeField]
        private string animIdle = "idle";
        [SerializeField]
        private string animClose = "close";

        [SerializeField]
        private SkeletonGraphic anim;
        [SerializeField]
        private float timeAnim;
        [SerializeField]
        private string soundStart = "final_bonus_in";
        [SerializeField]
        private string soundStop = "final_bonus_out";

        private void OnDisable() => ResetSpine();

        public override void Show(string title, string value, int playerIndex)
        {
            base.Show(title, value, playerIndex);

            PlayAnim(animOpen, false, true);

            if (!string.IsNullOrEmpty(soundStart))
                Model.EventManager.Invoke("OnSoundManagerPlay", soundStart);

            Path = CPath.Create().Wait(GetTime(animOpen)).Action(() =>
            {
                PlayAnim(animIdle, true, false);
            }).Wait(Mathf.Max(0, timeAnim - GetTime(animOpen))).Action(() =>
            {
                PlayAnim(animClose, false, false);   
                if (!string.IsNullOrEmpty(soundStop))
                    Model.EventManager.Invoke("OnSoundManagerPlay", soundStop);
            }).Wait(GetTime(animClose)).Action(() =>
            {
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Every clip uses track 0, and clearTrack drops whatever was playing before the new clip
        /// is set.
        /// </summary>
        private void PlayAnim(string animName, bool loop = false, bool clearTrack = false)
        {
            if (clearTrack)
                anim.AnimationState.ClearTrack(0);
            
            anim.AnimationState.SetAnimation(0, animName, loop);
        }

        /// <summary>
        /// Clears the tracks, snaps the bones to the setup pose and applies a zero-time update, so
        /// the graphic shows the reset pose at once rather than on the next frame.
        /// </summary>
        private void ResetSpine()
        {
            anim.AnimationState.ClearTracks();
            anim.Skeleton.SetToSetupPose();
            anim.AnimationState.Update(0);
            anim.AnimationState.Apply(anim.Skeleton);
            anim.LateUpdate();
        }

        /// <summary>
        /// Durations are read from the skeleton data by name, so every configured animation name
        /// must exist in the skeleton.
        /// </summary>
        private float GetTime(string animName) => anim.Skeleton.Data.FindAnimation(animName).Duration;
    }
}
