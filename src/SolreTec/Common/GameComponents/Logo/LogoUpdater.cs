/*
 * Downloads a logo image from the model's LogoUrl and shows it on every registered logo item, at
 * start and whenever the address changes. Each download becomes a sprite through an observable
 * that retries on failure. SetLogo then destroys the previously created sprite and its texture, so
 * only the current logo stays loaded. An empty address clears the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    public class LogoUpdater : MonoBehaviourExtBind
    {
        public List<ALogoItem> logoImages = new List<ALogoItem>();

        private uint _currentLogoId;
        private Sprite _cachedLogo;

        private string LogoUrl => Model.GetString(nameof(LogoUrl));

        [OnStart]
        void StartThis() { OnLogoUrlChanged(); }

        [Bind]
        private void OnLogoUrlChanged()
        {
            if (logoImages.Count == 0)
                return;

            if (string.IsNullOrEmpty(LogoUrl))
            {
                SetLogo(null);
                return;
            }

            UpdateLogo(LogoUrl);
        }

        private IEnumerator DownloadImageFromURL(string url, IObserver<Sprite> observer)
        {
            using UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var texture = DownloadHandlerTexture.GetContent(request);
                // The sprite covers the whole texture, with its pivot at the bottom-left corner
                // because the pivot is Vector2.zero.
                Sprite sprite = Sprite.Create(texture, new Rect(0,0, texture.width, texture.height), Vector2.zero);
                observer.OnNext(sprite);
                observer.OnCompleted();
            }
            else
            {
                Debug.LogError(request.error);
                observer.OnError(new Exception(request.error));
            }
        }

        private void UpdateLogo(string url)
        {
            Log.Debug("Load LOGO from " + url);
            // Errors are logged and the coroutine restarts, with a retry count of 3 and 1 second
            // between tries.
            Observable.FromCoroutine<Sprite>((observer, cancel) => DownloadImageFromURL(url, observer))
                      .OnErrorRetry<Sprite, Exception>(ex =>
                      {
                          Log.Error(ex);
                      }, 3, TimeSpan.FromSeconds(1))
                      .ObserveOnMainThread()
                      .Subscribe(SetLogo);
        }

        private void SetLogo(Sprite logoSprite)
        {
            // The previous sprite and its texture are destroyed unless the same sprite is set
            // again; this also happens when null clears the logo.
            if (_cachedLogo != null && _cachedLogo != logoSprite)
            {
                Destroy(_cachedLogo.texture);
                Destroy(_cachedLogo);
            }
            _cachedLogo = logoSprite;
            logoImages.ForEach(logo => {
                if (logo != null)
                    logo.SetSprite(logoSprite);
            });
        }
    }
}
