/*
 * Keeps an advertising video cached on disk and hands its path to every registered movie player.
 * The address comes from the model, with Cfg.VideoUrl as the default, and OnVideoUrlChanged runs
 * at start and on each change. A missing file, or one older than 24 hours, is downloaded with
 * retries. A fresh file plays at once and is compared in size against a HEAD request, and a
 * mismatch triggers a new download. _processingDownload and _lastVideoDownloadUrl stop a second
 * download from starting, and the finished download checks the address again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Model;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace SolreTec.Common.GameComponents.Logo
{
    public class AdMovieUpdater : MonoBehaviourExtBind
    {
        [SerializeField]
        private List<AMoviePlayer> _moviePlayers = new List<AMoviePlayer>();

        /// <summary>
        /// A subfolder of persistentDataPath; cached videos sit directly inside it, one file per
        /// name taken from the address.
        /// </summary>
        private const string VideoFolder = "AdBannersCache";

        private string _videoPathFolder;
        /// <summary>
        /// Holds the address of the last successful download, or the last address accepted without
        /// a file; an equal address makes the change handler return early.
        /// </summary>
        private string _lastVideoDownloadUrl;
        private bool _processingDownload = false;

        private string VideoUrl { get => Model.GetString(nameof(VideoUrl), Cfg.VideoUrl); }

        [OnStart]
        private void StartThis()
        {
            _videoPathFolder = System.IO.Path.Combine(Application.persistentDataPath, VideoFolder);
            OnVideoUrlChanged();
        }

        [Bind]
        private void OnVideoUrlChanged()
        {
            // Returns while a download is running; the callback in UpdateVideo calls back into
            // this method, so a change made in the meantime is picked up afterwards.
            if (_moviePlayers.Count == 0 || _processingDownload || _lastVideoDownloadUrl == VideoUrl)
                return;

            if (string.IsNullOrEmpty(VideoUrl))
            {
                // An empty address clears every player by passing null.
                SetVideo(null);
                return;
            }

            if (IsVideoOutdated(VideoUrl))
            {
                UpdateVideo(VideoUrl);
            }
            else
            {
                if (File.Exists(GetVideoCachePath(VideoUrl)))
                {
                    SetVideo(GetVideoCachePath(VideoUrl)); // a fresh cached banner plays; the size check then replaces a changed one
                    CheckSizeAndDownload(VideoUrl);
                }
                else
                {
                    _lastVideoDownloadUrl = VideoUrl;
                    SetVideo(GetVideoCachePath(VideoUrl));
                }
            }
        }

        private bool IsVideoOutdated(string url)
        {
            if (!File.Exists(GetVideoCachePath(url)))
                return true;

            // Age is measured from the file's last write time; for example, a file written 25
            // hours ago counts as outdated and is downloaded again.
            return (DateTime.UtcNow - File.GetLastWriteTimeUtc(GetVideoCachePath(url))).TotalHours > 24;
        }

        private IEnumerator DownloadVideo(string url, IObserver<string> observer)
        {
            using var request = UnityWebRequest.Get(url);
            // DownloadHandlerFile writes straight to the cache path, into the file named after the
            // address.
            request.downloadHandler = new DownloadHandlerFile(GetVideoCachePath(url));

            // The flag is set before the request and cleared after it, whether or not the request
            // succeeds.
            _processingDownload = true;

            Log.Info($"Start download ad banner {url}");
            yield return request.SendWebRequest();
            Log.Info($"Load done {url}");

            _processingDownload = false;

            if (request.result == UnityWebRequest.Result.Success)
            {
                // Only a successful download records the address, so after a failure a later
                // change can still try again.
                _lastVideoDownloadUrl = url;
                observer.OnNext(GetVideoCachePath(url));
                observer.OnCompleted();
            }
            else
            {
                Log.Error(request.error);
                // Passing the error on lets OnErrorRetry in UpdateVideo resubscribe.
                observer.OnError(new Exception(request.error));
            }
        }

        private void CheckSizeAndDownload(string url)
        {
            Observable.FromCoroutine<long>((observer, cancel) => GetDownloadSize(url, observer, cancel))
                      .ObserveOnMainThread()
                      .Subscribe(res =>
                      {
                          Log.Info($"banner have size = {res}");

                          // A cached size that differs from the server's, for example 1000000
                          // bytes on disk against a header of 1200000, starts a new download
                          // unless one is already running.
                          if (!CheckSameSize(GetVideoCachePath(url), res))
                          {
                              if (!_processingDownload)
                                  UpdateVideo(url);
                          }
                      }, Log.Error);
        }

        private bool CheckSameSize(string path, long size)
        {
            return File.Exists(path) && new FileInfo(path).Length == size;
        }

        private void UpdateVideo(string url)
        {
            Log.Debug("Load VIDEO from " + url);
            // OnErrorRetry logs each failure and resubscribes, which restarts the coroutine, with
            // a retry count of 3 and a 1 second delay.
            Observable.FromCoroutine<string>((observer, cancel) => DownloadVideo(url, observer))
                      .OnErrorRetry<string, Exception>(ex =>
                      {
                          Log.Error(ex);
                      }, 3, TimeSpan.FromSeconds(1))
                      .ObserveOnMainThread()
                      .Subscribe(path =>
                      {
                          SetVideo(path);
                          OnVideoUrlChanged(); // an address changed during the download
                      });
        }

        private IEnumerator GetDownloadSize(string url, IObserver<long> observer, CancellationToken cancellationToken)
        {
            using var request = UnityWebRequest.Head(url);
            // After 5 seconds the request fails and OnError is raised.
            request.timeout = 5;
            request.SendWebRequest();
            while (!request.isDone)
                yield return null;

            if (request.result == UnityWebRequest.Result.Success)
            {
                string bytes = request.GetResponseHeader("Content-Length");
                Log.Info("Get size banner " + bytes);
                // A missing or empty Content-Length gives 0, which never matches a non-empty
                // cached file and so leads to a download.
                observer.OnNext(string.IsNullOrEmpty(bytes) ? 0 : long.Parse(bytes));
                observer.OnCompleted();
            }
            else
            {
                observer.OnError(new Exception("Error download " + request.error));
            }
        }

        private void SetVideo(string videoPath)
        {
            _moviePlayers.ForEach(player => {
                // Destroyed or unassigned entries are skipped.
                if (player != null)
                    player.SetMoviePath(videoPath);
            });
        }

        private string GetVideoCachePath(string videoUrl)
        {
            // The file name is the text after the last '/', then after the last '='; for example,
            // an address ending in get?file=ad.mp4 gives ad.mp4.
            var name = System.IO.Path.GetFileName(videoUrl.Split("/").Last().Split("=").Last());
            var folder = System.IO.Path.GetFullPath(_videoPathFolder);
            var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, name));
            var folderPrefix = folder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // The resolved path must lie inside the cache folder; a name that resolves elsewhere,
            // such as '..', throws ArgumentException.
            if (!path.StartsWith(folderPrefix, StringComparison.Ordinal) && path != folder)
                throw new ArgumentException($"Invalid video file name in url {videoUrl}");
            return System.IO.Path.Combine(_videoPathFolder, name);
        }
    }
}
