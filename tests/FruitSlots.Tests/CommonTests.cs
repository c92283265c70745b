using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FruitSlots.Example;
using SolreTec;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents;
using SolreTec.Common.GameComponents.GameEvent.Popup;
using SolreTec.Common.GameComponents.Logo;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SingleGames;
using SolreTec.SingleGameCommon.Players;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using Object = UnityEngine.Object;

namespace FruitSlots.Tests
{
    public class CommonTests
    {
        private static T Add<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        private static Transform InactiveRoot()
        {
            var root = new GameObject("Root");
            root.SetActive(false);
            return root.transform;
        }

        [State("Init")]
        private class TestInit : SInit
        {
            public int Requests;
            public bool Ready;

            public override void RequestGameInfo() => Requests++;
            public override bool CheckGameReady() => Ready;
            public void Fail() => InfoRequested = false;
            public void Apply() => InfoApplied = true;
        }

        [State("Ready")]
        private class MainReady : AMainState
        {
        }

        [Fact]
        public void InitAsksForInfoUntilAppliedThenEntersReady()
        {
            using var host = new TestHost();
            var init = new TestInit { Ready = true };
            var fsm = new FSM();
            fsm.Add(init);
            fsm.Add(new MainReady());
            fsm.Start("Init");
            string Tick()
            {
                fsm.Update(0.125f);
                return $"{fsm.CurrentStateName} {init.Requests}";
            }

            Assert.Equal("Init 1", Tick());
            Assert.Equal("Init 1", Tick());
            init.Fail();
            Assert.Equal("Init 2", Tick());
            init.Ready = false;
            init.Apply();
            Assert.Equal("Init 2", Tick());
            init.Ready = true;
            Assert.Equal("Ready 2", Tick());

            // entering Init again asks again
            fsm.Change("Init");
            Assert.Equal("Init 3", Tick());
        }

        [State("Idle")]
        private class Idle : AStatePlayerBase
        {
            public readonly List<string> Seen = new List<string>();

            public Idle(int index) : base(index)
            {
            }

            [Bind]
            private void OnDeviceEvent(ECustomInputCode key, bool pressed) => Seen.Add($"{key} {pressed}");

            public LongPress Button(ECustomInputCode key) => LongPresses[key];
            public bool Check(long amount, string back) => CheckAvailableBalance(amount, errorBackState: back);
        }

        [State("Error")]
        private class Error : AMainState
        {
        }

        private class Player : PlayerMain
        {
            public Idle State;

            protected override FSM CreatePlayerFsm(int playerIndex)
            {
                var fsm = new FSM();
                fsm.Add(State = new Idle(playerIndex));
                fsm.Add(new Error());
                fsm.Start("Idle");
                return fsm;
            }
        }

        private static (Player, PlayerButtons) NewPlayer()
        {
            Transform root = InactiveRoot();
            var player = Add<Player>(root, "Player1");
            var buttons = Add<PlayerButtons>(player, "Buttons");
            player.Set("index", 1).Set("device", buttons);
            root.gameObject.SetActive(true);
            FrameLoop.Step(0.05f);
            return (player, buttons);
        }

        [Fact]
        public void DevicePressReachesThePlayerStateAndAHeldButtonIsALongPress()
        {
            using var host = new TestHost();
            var (player, buttons) = NewPlayer();

            buttons.Press(ECustomInputCode.FirstButton, 1f);
            LongPress press = player.State.Button(ECustomInputCode.FirstButton);
            Assert.Equal(new[] { "FirstButton True" }, player.State.Seen);
            Assert.False(press.CheckPressTime(400));

            TestHost.StepUntil(() => false, 0.45f, 0.05f, 50);
            Assert.True(press.CheckPressTime(400));
            TestHost.Step(0.6f);
            Assert.Equal(new[] { "FirstButton True", "FirstButton False" }, player.State.Seen);
            Assert.False(press.IsPressed);
        }

        [Fact]
        public void BalanceCheckRefusesMoreThanTheBalanceAndGoesToErrorWithTheBackState()
        {
            using var host = new TestHost();
            var (player, _) = NewPlayer();
            // the player keeps P1Balance = server balance + client offset
            Settings.Model.Set("P1BalanceReal", 700L);
            Settings.Model.Set("P1BalanceOffset", -200L);

            Assert.True(player.State.Check(500, "WaitBet"));
            Assert.Equal("Idle", player.Fsm.CurrentStateName);

            Assert.False(player.State.Check(501, "WaitBet"));
            Assert.Equal("Error", player.Fsm.CurrentStateName);
            Assert.Equal("WaitBet", Settings.Model.GetString("NextErrorState"));
            Assert.Equal("Not enough balance", Settings.Model.GetString("P1Error"));
        }

        private static PGameEvent Cash(long amount, uint place = 1) => new PGameEvent { Balance = new PGameEventBalance { Place = place, Amount = amount } };
        private static PGameEvent Bonus(long amount) => new PGameEvent { FinalBonus = new PGameEventFinalBonus { Place = 1, Amount = amount } };

        [Fact]
        public void PopupsMergeQueuedCashAndPutAJackpotFirst()
        {
            using var host = new TestHost();
            Transform root = InactiveRoot();
            var controller = Add<PlayerPopupController>(root, "Popups");
            var popups = new List<APlayerPopup>();
            foreach (EGameEventType type in Enum.GetValues<EGameEventType>())
            {
                string name = type.ToString();
                APlayerPopup popup = type <= EGameEventType.CashOut
                    ? Add<PlayerPopupAnimator>(controller, name).Set("anim", Add<Animator>(root, name)).Set("timeAnim", 0.5f).Set("timeDisable", 0.2f)
                    : Add<PlayerPopupSpine>(controller, name).Set("anim", Add<SkeletonGraphic>(root, name)).Set("timeAnim", 1f);
                popups.Add(popup.Set("popupType", type).Set("tTitle", Add<TMP_Text>(popup, "Title")).Set("tValue", Add<TMP_Text>(popup, "Value")));
            }

            controller.Set("_bindOnGameEvent", true).Set("popups", popups).Index = 1;
            root.gameObject.SetActive(true);
            FrameLoop.Step(0.05f);

            var jackpot = new PGameEvent { Jackpot = new PGameEventJackpot { Place = 1, Amount = 1000, Jackpot = new PEventJackpot { JackpotName = "Grand" } } };
            var events = new (float At, PGameEvent Event)[]
            {
                (0, Bonus(100)), (0.5f, Cash(500)), (0.5f, Cash(-200)), (0.5f, Cash(700, place: 2)), (0.6f, jackpot),
                (5.5f, Bonus(200)), (6, Cash(200)), (6, Cash(-500)), (8, Cash(300)), (8, Cash(-300))
            };
            var shown = new List<string>();
            APlayerPopup open = null;
            for (float t = 0; t < 10; t += 0.05f)
            {
                foreach (var (_, ev) in events.Where(e => Math.Abs(e.At - t) < 0.025f))
                    Settings.Model.EventManager.Invoke("OnGameEvent", ev);
                FrameLoop.Step(0.05f);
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

        // A local HTTP server: serves bytes by path and query, counts GETs and HEADs.
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public readonly string Url = $"http://127.0.0.1:{TestHost.FreePort()}/";
            public int Gets, Heads;

            public Server()
            {
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext c = await _listener.GetContextAsync();
                        bool head = c.Request.HttpMethod == "HEAD";
                        Interlocked.Increment(ref head ? ref Heads : ref Gets);
                        byte[] body = Files[c.Request.Url.PathAndQuery];
                        c.Response.ContentLength64 = body.Length;
                        if (!head)
                            c.Response.OutputStream.Write(body);
                        c.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        private static string Cached(string name, byte[] bytes, double ageHours)
        {
            string path = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "AdBannersCache")).FullName + "/" + name;
            File.WriteAllBytes(path, bytes);
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddHours(-ageHours));
            return path;
        }

        // The file is whole once it can be read (the download holds it open).
        private static bool Holds(string path, byte[] bytes)
        {
            try { return File.ReadAllBytes(path).SequenceEqual(bytes); }
            catch (IOException) { return false; }
        }

        [Fact]
        public void BannerDownloadsAnOutdatedOrChangedCacheAndPlaysAFreshOne()
        {
            using var host = new TestHost();
            using var server = new Server();
            byte[] video = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            string old = Cached("1.mp4", new byte[video.Length], 48), changed = Cached("2.mp4", new byte[3], 1), fresh = Cached("3.mp4", video, 1);
            foreach (string name in new[] { "1.mp4", "2.mp4", "3.mp4" })
                server.Files["/banner?banner_id=" + name] = video;
            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=1.mp4");

            Transform root = InactiveRoot();
            var banner = Add<VideoPlayer>(root, "Banner");
            Add<AdMovieUpdater>(root, "AdMovieUpdater").Set("_moviePlayers",
                new List<AMoviePlayer> { banner.gameObject.AddComponent<MoviePlayer>().Set("videoPlayer", banner) });
            root.gameObject.SetActive(true);
            Assert.True(TestHost.StepUntil(() => Holds(old, video) && banner.url == old, 30, 0.05f, 5));
            Assert.Equal(1, server.Gets);
            Assert.True(banner.isPlaying);

            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=2.mp4");
            Assert.True(TestHost.StepUntil(() => Holds(changed, video) && banner.url == changed, 30, 0.05f, 5));
            Assert.Equal(2, server.Gets);
            TestHost.StepUntil(() => false, 0.25f, 0.05f, 5); // the download ends (a change during one is ignored)

            Settings.Model.Set("VideoUrl", server.Url + "banner?banner_id=3.mp4");
            Assert.True(TestHost.StepUntil(() => server.Heads == 2, 30, 0.05f, 5));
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

            Assert.True(TestHost.StepUntil(() => image.sprite != null, 30, 0.05f, 5));
            Assert.Equal((1, true), (image.sprite.texture.width, image.enabled));

            Settings.Model.Set("LogoUrl", "");
            Assert.False(image.enabled);
        }

        // GameClient's start as the program runs it (local logic server): the device key it ends up with.
        private static string StartClient()
        {
            Transform root = InactiveRoot();
            Add<GameClient>(root, "GameClient").Set("_gameType", EGameType.FruitsSlot).Set("_enableDebugLogicServer", true);
            root.gameObject.SetActive(true);
            string key = GameClient.Instance.TokenHex;
            Object.Destroy(root.gameObject);
            FrameLoop.Step(0);
            return key;
        }

        [Fact]
        public void DeviceKeySurvivesARestartAndIsDroppedWhenTheAdaptersChange()
        {
            using var host = new TestHost();
            string first = StartClient();
            Assert.Equal(first, StartClient());

            File.WriteAllLines(Path.Combine(Application.persistentDataPath, "settings.mac"), new[] { "0A0B0C0D0E0F" });
            string second = StartClient();
            Assert.NotEqual(first, second);
            Assert.Equal(second, StartClient());
        }
    }
}
