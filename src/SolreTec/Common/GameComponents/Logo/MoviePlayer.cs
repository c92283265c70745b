/*
 * Points the VideoPlayer at the given path and plays it; a null or empty path stops playback and
 * leaves the previous url set.
 */
using UnityEngine;
using UnityEngine.Video;

namespace SolreTec.Common.GameComponents.Logo
{
    // Plays the cached banner file; stops when there is none.
    public class MoviePlayer : AMoviePlayer
    {
        [SerializeField]
        private VideoPlayer videoPlayer;

        public override void SetMoviePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                videoPlayer.Stop();
                return;
            }

            videoPlayer.url = path;
            videoPlayer.Play();
        }
    }
}
