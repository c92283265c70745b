/*
 * The base for movie-playing components; AdMovieUpdater hands each one a cached file path, or null
 * to clear it.
 */
using ZalmeNo;
using ZalmeNo.Base;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

namespace SolreTec.Common.GameComponents.Logo
{
    public abstract class AMoviePlayer : MonoBehaviourLight
    {
        public abstract void SetMoviePath(string path);
    }
}
