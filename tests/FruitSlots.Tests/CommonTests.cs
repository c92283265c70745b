/*
 * Tests that build FruitSlots scene parts in code and check what they show. Each test opens a
 * TestHost and builds objects under an inactive root. It fills their fields with the chained Set
 * calls, then activates the root so the components start with those fields in place. After that it
 * either advances the stepped clock with FrameLoop or waits on real I/O with TestHost.WaitFor. The
 * banner and logo tests fetch from a local HttpListener server. The device-key test restarts
 * GameClient several times against files in Application.persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FruitSlots._SRC;
using FruitSlots.Example;
using SolreTec;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents;
using SolreTec.Common.GameComponents.Colors;
using SolreTec.Common.GameComponents.GameEvent.Popup;
using SolreTec.Common.GameComponents.Logo;
using SolreTec.Common.Internal.Client;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using ZalmeNo;
using ZalmeNo.Game;
using ZalmeNo.Games.Common.Tools;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Tools.Anims;
using Object = UnityEngine.Object;

namespace FruitSlots.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Creates a GameObject with the given name under parent and returns the new T on it. Since
        /// parent can be any component, objects can nest under a popup or controller as well as
        /// under the root.
        /// </summary>
        private static T Add<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Starts inactive so every child can be added and wired before any of them is enabled; the
        /// tests later call SetActive(true) on this root.
        /// </summary>
        private static Transform InactiveRoot()
        {
            var root = new GameObject("Root");
            root.SetActive(false);
            return root.transform;
        }

        /// <summary>
        /// Events for player place 1 by default. Amounts are shown divided by 100, so Cash(500) and
        /// Cash(-200) at one moment are expected to show as "Cash in 3.00".
        /// </summary>
        private static PGameEvent Cash(long amount, uint place = 1) => new PGameEvent { Balance = new PGameEventBalance { Place = place, Amount = amount } };
        private static PGameEvent Bonus(long amount) => new PGameEvent { FinalBonus = new PGameEventFinalBonus { Place = 1, Amount = amount } };

        [Fact]
        public void PopupsMergeQueuedCashAndPutAJackpotFirst()
        {
            using var host = new TestHost();
            Transform root = InactiveRoot();
            var controller = Add<PlayerPopupController>(root, "Popups");
            var popups = new List<APlayerPopup>();
            // One popup per event type, named after the type, and that name starts each entry of
            // `shown`. Types up to CashOut get Animator popups with 0.5 s animation and 0.2 s
            // disable time; later types get Spine popups with 1 s.
            foreach (EGameEventType type in Enum.GetValues<EGameEventType>())
            {
                string name = type.ToString();
                APlayerPopup popup = type <= EGameEventType.CashOut
                    ? Add<PlayerPopupAnimator>(controller, name).Set("anim", Add<Animator>(root, name)).Set("timeAnim", 0.5f).Set("timeDisable", 0.2f)
                    : Add<PlayerPopupSpine>(controller, name).Set("anim", Add<SkeletonGraphic>(root, name)).Set("timeAnim", 1f);
                popups.Add(popup.Set("popupType", type).Set("tTitle", Add<TMP_Text>(popup, "Title")).Set("tValue", Add<TMP_Text>(popup, "Value")));
            }

            // Index 1 makes the controller answer place 1, so Cash(700, place: 2) is expected to
            // leave no trace in any popup.
            controller.Set("_bindOnGameEvent", true).Set("popups", popups).Index = 1;
            root.gameObject.SetActive(true);
            FrameLoop.Step(0.05f);

            var jackpot = new PGameEvent { Jackpot = new PGameEventJackpot { Place = 1, Amount = 1000, Jackpot = new PEventJackpot { JackpotName = "Grand" } } };
            // Timeline in seconds. At 0.5 the place-1 cash nets 500 - 200 = 300, shown as "Cash in
            // 3.00". The jackpot comes at 0.6 but is expected ahead of that cash-in. At 6, 200 -
            // 500 = -300 gives "Cash out 3.00". At 8, 300 - 300 = 0 shows nothing.
            var events = new (float At, PGameEvent Event)[]
            {
                (0, Bonus(100)), (0.5f, Cash(500)), (0.5f, Cash(-200)), (0.5f, Cash(700, place: 2)), (0.6f, jackpot),
                (5.5f, Bonus(200)), (6, Cash(200)), (6, Cash(-500)), (8, Cash(300)), (8, Cash(-300))
            };
            var shown = new List<string>();
            APlayerPopup open = null;
            // 200 steps of 0.05 s cover 10 s. Adding 0.05f repeatedly drifts from exact multiples,
            // so the match below allows ±0.025; each event then fires on the one step nearest its
            // time.
            for (float t = 0; t < 10; t += 0.05f)
            {
                foreach (var (_, ev) in events.Where(e => Math.Abs(e.At - t) < 0.025f))
                    Settings.Model.EventManager.Invoke("OnGameEvent", ev);
                FrameLoop.Step(0.05f);
                // An entry is recorded only when the active popup differs from the one seen on the
                // previous step. A popup shown, hidden and shown again therefore counts twice,
                // while one that stays up counts once.
                APlayerPopup now = popups.FirstOrDefault(p => p.gameObject.activeSelf);
                if (now != null && now != open)
                    shown.Add(string.Join(" ", now.GetComponentsInChildren<TMP_Text>(true).Select(x => x.text).Prepend(now.name)));
                open = now;
            }

            // place 2's cash is not ours; cash that nets out to zero shows nothing
            Assert.Equal(new[]
            {
                "FinalBonus Final bonus 1.00", "Jackpot Grand 10.00", "CashIn Cash in 3.00", "FinalBonus Final bonus 2.00", "CashOut Cash out 3.00"
            }, shown);
        }

        // The scene's small parts: a frame blinks `count` times then hides; the scale and colour modules reach their targets on the
        // stepped clock; the player collections answer by player index (players 1-5 have a colour each, any other index None's).
        [Fact]
        public void FrameBlinksModulesReachTheirTargetsAndCollectionsAnswerByPlayer()
        {
            using var host = new TestHost();
            Transform root = InactiveRoot();
            var frame = Add<PlayerFrame>(root, "Frame");
            // The frame blinks its own Image, so enabled on that Image is what the loop below
            // watches.
            frame.frame = frame.gameObject.AddComponent<Image>();
            var scale = Add<ScaleModule>(root, "Scale");
            Image plain = Add<Image>(root, "Plain"), split = Add<Image>(root, "Split");
            plain.gameObject.AddComponent<ColorSetterGraphic>();
            split.gameObject.AddComponent<ColorSetterGraphic>();
            var plainModule = plain.gameObject.AddComponent<ColorModule>();
            var splitModule = split.gameObject.AddComponent<ColorWithAlphaSeparateModule>();
            root.gameObject.SetActive(true);
            FrameLoop.Step(0.05f);

            var red = new Color(1, 0, 0, 1);
            frame.Show();
            scale.ScaleTo(0.5f, new Vector3(2, 2, 2));
            plainModule.SetColor(0.5f, red);
            splitModule.SetColor(0.5f, red);
            // The alpha tween runs alongside the colour tween with createNewPath false. Both are
            // expected to land: red with alpha 0.25.
            splitModule.SetAlpha(0.5f, 0.25f, EasingTools.GetEasingFunc(EEasingType.Linear), createNewPath: false);
            int blinks = 0;
            // 20 steps of 0.05 s give 1 s, twice the 0.5 s tweens, so every module should sit at
            // its target when the asserts run.
            for (int i = 0; i < 20; i++)
            {
                bool shown = frame.frame.enabled;
                FrameLoop.Step(0.05f);
                // Counts only off-to-on changes across one step, so a frame that starts visible
                // and just stays on adds nothing.
                blinks += !shown && frame.frame.enabled ? 1 : 0;
            }

            Assert.Equal((3, false), (blinks, frame.frame.enabled));
            Assert.Equal(new Vector3(2, 2, 2), scale.transform.localScale);
            Assert.Equal(red, plain.color);
            Assert.Equal(new Color(1, 0, 0, 0.25f), split.color);

            var device = Add<PlayerButtons>(root, "Device");
            // The device stands for player 1; the collections below take either a device or a bare
            // index.
            device.PlayerIndex = 1;
            var green = new Color(0, 1, 0, 1);
            var colors = ScriptableObject.CreateInstance<PlayerColorCollection>().Set("_items", new List<PlayerColorData<Color>>
            {
                new(EPlayerColor.Red, red), new(EPlayerColor.Green, green), new(EPlayerColor.None, Color.clear)
            });
            // By these asserts the indexes map 1 Red, 2 Green, 3 Blue, 4 Yellow, 5 Purple. Device
            // (1) gives red and 2 gives green. 3 is Blue, which has no entry, and gives white
            // rather than None's clear. 9 is no player and gives None's clear.
            Assert.Equal(new[] { red, green, Color.white, Color.clear }, new[] { colors.GetColor(device), colors.GetColor(2), colors.GetColor(3), colors.GetColor(9) });

            Sprite sprite = Sprite.Create(null, default, default);
            var sprites = ScriptableObject.CreateInstance<PlayerColorSpriteCollection>().Set("_items", new List<PlayerColorData<Sprite>> { new(EPlayerColor.Blue, sprite) });
            Assert.Same(sprite, sprites.GetSprite(3));
            // Player 1 is Red; with neither a Red nor a None entry, the sprite is expected to be
            // null.
            Assert.Null(sprites.GetSprite(device));
            var spriteSets = ScriptableObject.CreateInstance<PlayerSpritesCollection>().Set("_items", new List<PlayerColorData<Sprite[]>> { new(EPlayerColor.Purple, new[] { sprite }) });
            Assert.Same(sprite, Assert.Single(spriteSets.GetSprite(5)));

            Material yellow = new Material(), none = new Material();
            var materials = ScriptableObject.CreateInstance<PlayerColorMaterialCollection>().Set("_items", new List<PlayerColorData<Material>>
            {
                new(EPlayerColor.Yellow, yellow), new(EPlayerColor.None, none)
            });
            Assert.Same(yellow, materials.GetMaterial(4));
            Assert.Same(none, materials.GetMaterial(device)); // player 1 has none: None's
        }

        // A local HTTP server: serves bytes by path and query, counts GETs and HEADs.
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            /// <summary>
            /// TestHost.FreePort supplies the port, and the trailing slash is needed for an
            /// HttpListener prefix.
            /// </summary>
            public readonly string Url = $"http://127.0.0.1:{TestHost.FreePort()}/";
            /// <summary>
            /// Changed on the listener's thread-pool loop through Interlocked and read by the test
            /// thread.
            /// </summary>
            public int Gets, Heads;

            public Server()
            {
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // Serves one request at a time until Dispose closes the listener, which makes the
                // pending GetContextAsync fail and ends this task.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext c = await _listener.GetContextAsync();
                        bool head = c.Request.HttpMethod == "HEAD";
                        // The ref conditional picks which counter to raise, so one Increment call
                        // serves both methods.
                        Interlocked.Increment(ref head ? ref Heads : ref Gets);
                        // Keyed by path and query, e.g. "/banner?banner_id=1.mp4", so the same
                        // bytes can be registered under several ids.
                        byte[] body = Files[c.Request.Url.PathAndQuery];
                        // Set for HEAD as well, so a HEAD reply carries the body size without
                        // sending the body.
                        c.Response.ContentLength64 = body.Length;
                        if (!head)
                            c.Response.OutputStream.Write(body);
                        c.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        /// <summary>
        /// Puts a file into the AdBannersCache folder with its write time ageHours in the past, and
        /// returns its full path.
        /// </summary>
        private static string Cached(string name, byte[] bytes, double ageHours)
        {
            string path = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "AdBannersCache")).FullName + "/" + name;
            File.WriteAllBytes(path, bytes);
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddHours(-ageHours));
            return path;
        }

        private static bool Holds(string path, byte[] bytes) => File.ReadAllBytes(path).SequenceEqual(bytes);

        [Fact]
        public void BannerDownloadsAnOutdatedOrChangedCacheAndPlaysAFreshOne()
        {
            using var host = new TestHost();
            using var server = new Server();
            byte[] video = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            // Three cache states against the 1000-byte video. 1.mp4 has the right size but is 48
            // hours old. 2.mp4 is an hour old but only 3 bytes. 3.mp4 is an hour old and
            // identical.
            string old = Cached("1.mp4", new byte[video.Length], 48), changed = Cached("2.mp4", new byte[3], 1), fresh = Cached("3.mp4", video, 1);
            foreach (string name in new[] { "1.mp4", "2.mp4", "3.mp4" })
                server.Files["/banner?banner_id=" + name] = video;
            // Set before the root is activated, so the updater's first fetch targets 1.mp4.
            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=1.mp4");

            Transform root = InactiveRoot();
            var banner = Add<VideoPlayer>(root, "Banner");
            Add<AdMovieUpdater>(root, "AdMovieUpdater").Set("_moviePlayers",
                new List<AMoviePlayer> { banner.gameObject.AddComponent<MoviePlayer>().Set("videoPlayer", banner) });
            root.gameObject.SetActive(true);
            TestHost.WaitFor(() => banner.url == old, "no banner"); // played once downloaded
            // The stale file is expected to have been replaced with the server's bytes by one GET.
            Assert.True(Holds(old, video));
            Assert.Equal(1, server.Gets);
            Assert.True(banner.isPlaying);

            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=2.mp4");
            Assert.Equal(changed, banner.url); // the cached one plays at once; the size check then finds it changed
            // Stopping makes isPlaying false, so the wait below only passes once the redownload
            // starts playback again.
            banner.Stop();
            TestHost.WaitFor(() => banner.isPlaying, "no changed banner"); // played again once downloaded
            Assert.True(Holds(changed, video));
            Assert.Equal(2, server.Gets);

            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=3.mp4");
            // Waits for the second HEAD before checking that 3.mp4 needs no download.
            TestHost.WaitFor(() => server.Heads == 2, "no size check");
            // Gives the updater frames to fetch again if it were going to. The asserts after it
            // expect Gets still at 2 and the fresh cached file playing.
            TestHost.StepUntil(() => server.Gets > 2, 0.5f, 0.05f, 5);
            Assert.Equal(2, server.Gets);
            Assert.Equal(fresh, banner.url);
        }

        [Fact]
        public void LogoUpdaterSetsTheDownloadedSpriteOnItsItems()
        {
            using var host = new TestHost();
            using var server = new Server();
            server.Files["/logo.png"] = Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            Settings.Model.Set("LogoUrl", server.Url + "logo.png");

            Transform root = InactiveRoot();
            var logo = Add<LogoItem>(root, "Logo");
            var image = logo.gameObject.AddComponent<Image>();
            Add<LogoUpdater>(root, "LogoUpdater").logoImages.Add(logo.Set("image", image));
            root.gameObject.SetActive(true);

            TestHost.WaitFor(() => image.sprite != null, "no logo");
            // The served image is expected to give a texture 1 pixel wide, set on the item's Image
            // and enabled.
            Assert.Equal((1, true), (image.sprite.texture.width, image.enabled));

            // An empty URL is expected to hide the logo at once, with no frame stepped.
            Settings.Model.Set("LogoUrl", "");
            Assert.False(image.enabled);
        }

        // GameClient's start as the program runs it (local logic server): the device key it ends up with.
        private static string StartClient()
        {
            // Each call builds a fresh GameClient with the debug logic server enabled, so the test
            // sees the key a new program start would get.
            Transform root = InactiveRoot();
            Add<GameClient>(root, "GameClient").Set("_gameType", EGameType.FruitsSlot).Set("_enableDebugLogicServer", true);
            root.gameObject.SetActive(true);
            // Read right after activation, so the key must already exist once the root is enabled.
            string key = GameClient.Instance.TokenHex;
            Object.Destroy(root.gameObject);
            // A step lets the Destroy take effect before the next StartClient builds another
            // client.
            FrameLoop.Step(0);
            return key;
        }

        [Fact]
        public void DeviceKeySurvivesARestartAndIsDroppedWhenTheAdaptersChange()
        {
            using var host = new TestHost();
            string first = StartClient();
            // Two starts in a row must agree, so the key is kept between runs rather than made
            // anew.
            Assert.Equal(first, StartClient());

            // A settings.mac with a different adapter line is expected to make the next start drop
            // the stored key. The new key must then persist as well.
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, "settings.mac"), new[] { "0A0B0C0D0E0F" });
            string second = StartClient();
            Assert.NotEqual(first, second);
            Assert.Equal(second, StartClient());
        }
    }
}
