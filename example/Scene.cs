// The FruitSlots scene as Unity loads it: its objects, their components and serialized references, then activation
// (Awake/OnEnable in hierarchy order). Engine scenes are not part of the code: this builds the same objects by hand; missing art is blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC;
using FruitSlots._SRC.Data;
using FruitSlots._SRC.Field;
using FruitSlots._SRC.FSM_PlayerFruit;
using FruitSlots._SRC.FSM_PlayerFruit.MiniGame;
using FruitSlots._SRC.FSM_Fruit;
using FruitSlots._SRC.Player;
using FruitSlots._SRC.Sectors;
using SolreTec;
using SolreTec.Common.GameComponents;
using SolreTec.Common.GameComponents.GameEvent.Popup;
using SolreTec.Common.GameComponents.Logo;
using SolreTec.Common.Internal.Client;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using ZalmeNo.Games.Common.Tools;
using ZalmeNo.Tools.Anims.VFX;

namespace FruitSlots.Example
{
    // What a player's part of the screen shows.
    public class PlayerView
    {
        /// <summary>
        /// Input device of the place; Player() gives it the same 1-based index as the place itself.
        /// </summary>
        public PlayerButtons Buttons;
        /// <summary>
        /// Player() wires these texts: Win is the front text inside the WinDigits display, Double
        /// is the risk game's text, and Tooltip is the Formula text of the place's tooltip.
        /// </summary>
        public TMP_Text Balance, Win, TotalBet, Start, Tooltip, Error, Double;
        /// <summary>
        /// StatusPanels hold one panel per status, in Ready, Wait, Play, Win, Lose order. WinPopups
        /// are BigWin then YouWin. Popups are every APlayerPopup under the place's Popups object,
        /// inactive ones included.
        /// </summary>
        public GameObject[] StatusPanels, WinPopups, Popups;
        public GameObject RiskGame;
        /// <summary>
        /// Bet sectors come first, then the game, risk and cancel buttons; each selector animation
        /// is active while its sector is selected.
        /// </summary>
        public List<(string Name, GameObject Selector)> Sectors = new List<(string, GameObject)>();
        /// <summary>
        /// One count per bet sector; a count reading "00" means nothing is bet on that fruit.
        /// </summary>
        public List<(EFruitsType Fruit, TMP_Text Count)> BetCounts = new List<(EFruitsType, TMP_Text)>();

        /// <summary>
        /// Name of the first active status panel, or "-" when none is active.
        /// </summary>
        public string Status => StatusPanels.FirstOrDefault(p => p.activeSelf)?.name ?? "-";
        /// <summary>
        /// When no selector is active, FirstOrDefault yields the default tuple, whose Name is null,
        /// so the result falls back to "-".
        /// </summary>
        public string Selected => Sectors.FirstOrDefault(s => s.Selector.activeSelf).Name ?? "-";
        /// <summary>
        /// Lists only fruits whose count isn't "00": counts 02 on Cherry and 01 on Bell give
        /// "Cherry 02 Bell 01", and nothing bet gives an empty string.
        /// </summary>
        public string Bets => string.Join(" ", BetCounts.Where(b => b.Count.text != "00").Select(b => $"{b.Fruit} {b.Count.text}"));
        /// <summary>
        /// Joins every text under the first active popup with spaces, such as its title and value;
        /// null when no popup is active.
        /// </summary>
        public string Popup => Popups.Where(p => p.activeSelf).Select(p => string.Join(" ", p.GetComponentsInChildren<TMP_Text>().Select(t => t.text))).FirstOrDefault();
        /// <summary>
        /// Null when neither win popup is active.
        /// </summary>
        public string WinPopup => WinPopups.FirstOrDefault(w => w.activeSelf)?.name;
    }

    public class Scene
    {
        /// <summary>
        /// Parent of every object Load builds; it stays inactive while they are wired.
        /// </summary>
        public GameObject Root;
        public TMP_Text Timer;
        /// <summary>
        /// Three jackpot texts, each also carrying the JackpotController that writes into it.
        /// </summary>
        public TMP_Text[] Jackpots;
        public LogoItem Logo;
        public VideoPlayer Banner;
        public PlayerView[] Players;
        /// <summary>
        /// The 24 reel cells in index order, 0 to 23.
        /// </summary>
        public ReelSector[] Reels;
        /// <summary>
        /// The six stars handed to the lucky star pool.
        /// </summary>
        public StarController[] Stars;

        // The reel the lamp is on (the brightest lit one) and the reels it stopped on (the win frame), with their fruits.
        public string Lamp => string.Join(", ", Enumerable.Range(0, Reels.Length).Where(r => Part(r, "Frame").sprite == null && Part(r, "Background").color.a > 0)
            .OrderByDescending(r => Part(r, "Background").color.a).Take(1).Select(Reel));
        /// <summary>
        /// Only PlayWinEffect gives a frame a sprite, because the config built in Load sets
        /// WinFrame and leaves NormalFrame empty; reels 3 and 7 won on Bell and Cherry read "3
        /// Bell, 7 Cherry".
        /// </summary>
        public string Stop => string.Join(", ", Enumerable.Range(0, Reels.Length).Where(r => Part(r, "Frame").sprite != null).Select(Reel));
        /// <summary>
        /// A star counts while its object is active and its circle image is enabled.
        /// </summary>
        public int StarsInFlight => Stars.Count(s => s.gameObject.activeSelf && s.circleImage.enabled);

        /// <summary>
        /// Searches inactive children too; First throws unless the reel has an image of that name,
        /// and Sector gives each reel Icon, Background and Frame images.
        /// </summary>
        private Image Part(int reel, string name) => Reels[reel].GetComponentsInChildren<Image>(true).First(i => i.name == name);

        /// <summary>
        /// Index and current fruit, e.g. "5 Grapes".
        /// </summary>
        private string Reel(int reel) => $"{reel} {Reels[reel].CurrentType}";

        /// <summary>
        /// The root stays inactive while components are added and their fields set, so no Awake or
        /// OnEnable runs on half-wired objects; activating it at the end runs them with every
        /// reference in place. The value of players must stay at most 5, because only five tooltip
        /// controllers exist and each place takes the one at its index.
        /// </summary>
        public static Scene Load(bool localServer, string tokenHex = null, int players = 5)
        {
            var scene = new Scene { Root = new GameObject("FruitSlots") };
            scene.Root.SetActive(false);
            Transform root = scene.Root.transform;

            Add<FruitSlotMain>(root, "Main");
            // Each Set names a serialized field of the component and the value it takes, as the
            // field names of ReelSector and JackpotController show.
            Add<GameClient>(root, "GameClient")
                .Set("_gameType", EGameType.FruitsSlot)
                .Set("_enableDebugLogicServer", localServer)
                .Set("_tokenHex", tokenHex);
            Add<FruitsLoadingScreen>(root, "Loading")
                .Set("time", 1f)
                .Set("loadingBar", Add<Image>(root, "LoadingBar"))
                .Set("loadingAnimationCurve", new AnimationCurve());

            var stars = Add<ReelsLuckyStarPool>(root, "Stars");
            // Six stars, each built inactive, handed to the pool as its item list.
            scene.Stars = Enumerable.Range(0, 6).Select(i => Star(stars.transform)).ToArray();
            stars.Set("_items", scene.Stars.ToList());
            // no art: a lit reel gets the highlight colour, a won one the win frame
            var config = ScriptableObject.CreateInstance<SectorConfig>().Set("Time", 0.3f)
                .Set("HighlightSectorColor", Color.white).Set("WinFrame", Sprite.Create(null, default, default));
            // 24 cells sharing the one config, matching the 24 sectors the server logic draws
            // from.
            scene.Reels = Enumerable.Range(0, 24).Select(i => Sector(root, i, config)).ToArray();
            Add<Reels>(root, "Field")
                .Set("_stopThreshold", 3)
                .Set("_stars", stars)
                .Set("_sectors", scene.Reels);

            // The FruitTimer writes into the same text the scene exposes as Timer.
            scene.Timer = Add<TMP_Text>(root, "Timer");
            scene.Timer.gameObject.AddComponent<FruitTimer>().Set("text", scene.Timer);

            // Each jackpot text doubles as its controller's value text, with a child Name text for
            // the jackpot's name.
            scene.Jackpots = Enumerable.Range(0, 3).Select(i => Add<TMP_Text>(root, "Jackpot" + i)).ToArray();
            Add<JackpotManager>(root, "Jackpots").Set("jackpotControllers", scene.Jackpots.Select(t =>
                t.gameObject.AddComponent<JackpotController>().Set("_nameText", Add<TMP_Text>(t.transform, "Name")).Set("_valueText", t)).ToArray());

            // The logo's image sits on the same object, and LogoUpdater gets the item in its list.
            scene.Logo = Add<LogoItem>(root, "Logo");
            scene.Logo.Set("image", scene.Logo.gameObject.AddComponent<Image>());
            Add<LogoUpdater>(root, "LogoUpdater").logoImages.Add(scene.Logo);
            scene.Banner = Add<VideoPlayer>(root, "Banner");
            // The list is cast to AMoviePlayer to match the field's element type; its single
            // player drives the Banner VideoPlayer.
            Add<AdMovieUpdater>(root, "AdMovieUpdater").Set("_moviePlayers",
                new[] { scene.Banner.gameObject.AddComponent<MoviePlayer>().Set("videoPlayer", scene.Banner) }.Cast<AMoviePlayer>().ToList());

            var tooltips = Add<TooltipsList>(root, "Tooltips");
            // Five tooltip controllers and five anchors, numbered 1 to 5 like the places, all
            // drawing stars from the same pool.
            var tooltipControllers = Enumerable.Range(1, 5).Select(i => Tooltip(tooltips.transform, i, stars)).ToArray();
            tooltips.Set("_tooltipControllers", tooltipControllers)
                .Set("_anchors", Enumerable.Range(1, 5).Select(i => Add<RectTransform>(tooltips.transform, "Anchor" + i)).ToArray());

            // Place i gets tooltip controller i - 1, so Player3 uses Tooltip3.
            scene.Players = Enumerable.Range(1, players).Select(i => Player(root, i, tooltips, tooltipControllers[i - 1])).ToArray();

            scene.Root.SetActive(true);
            return scene;
        }

        /// <summary>
        /// Every component gets a child object of its own; under the inactive root that object
        /// stays inactive in the hierarchy until Load activates the root.
        /// </summary>
        private static T Add<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        // An animation the scene sets up: shows its object while it plays.
        private static AxAnim Anim(Transform parent, string name)
        {
            var anim = Add<AxAnim>(parent, name);
            // Starts hidden, so nothing of it shows until it plays.
            anim.gameObject.SetActive(false);
            return anim;
        }

        /// <summary>
        /// Returns the display; text hands back its front text so callers can read what the display
        /// shows, with a Back text behind it.
        /// </summary>
        private static DigitalText Digits(Transform parent, string name, out TMP_Text text)
        {
            var digits = Add<DigitalText>(parent, name);
            text = Add<TMP_Text>(digits.transform, "Text");
            return digits.Set("_text", text).Set("_textBack", Add<TMP_Text>(digits.transform, "Back")).Set("_minDigits", 4);
        }

        private static StarController Star(Transform parent)
        {
            // Stars start inactive; StarsInFlight counts only those later active with the circle
            // image enabled.
            var star = Add<StarController>(parent, "Star");
            star.circleImage = star.gameObject.AddComponent<Image>();
            star.trailRenderer = star.gameObject.AddComponent<TrailRenderer>();
            star.gameObject.SetActive(false);
            return star;
        }

        private static ReelSector Sector(Transform parent, int index, SectorConfig config)
        {
            // The child names Icon, Background and Frame are the ones Part looks up; the five
            // marks serve player ids 1 to 5, since RefreshMarks shows mark i for player i + 1.
            var sector = Add<ReelSector>(parent, "ReelSector" + index);
            return sector.Set("_config", config)
                .Set("_icon", Add<Image>(sector.transform, "Icon"))
                .Set("_background", Add<Image>(sector.transform, "Background"))
                .Set("_frame", Add<Image>(sector.transform, "Frame"))
                .Set("_multiText", Add<TMP_Text>(sector.transform, "Multi"))
                .Set("_playerMarks", Enumerable.Range(1, 5).Select(i => Add<Image>(sector.transform, "Mark" + i)).ToArray());
        }

        private static ColorModule Fader(Transform parent, string name)
        {
            // The image, its ColorSetterGraphic and the returned ColorModule share one object.
            var image = Add<Image>(parent, name);
            image.gameObject.AddComponent<ColorSetterGraphic>();
            return image.gameObject.AddComponent<ColorModule>();
        }

        private static TooltipController Tooltip(Transform parent, int index, ReelsLuckyStarPool stars)
        {
            var tooltip = Add<TooltipController>(parent, "Tooltip" + index);
            Transform t = tooltip.transform;
            tooltip.rectTransform = (RectTransform)t;
            // Eight light images and four empty sprite slots; the Formula text is what
            // PlayerView.Tooltip reads.
            return tooltip.Set("time", 1.5f)
                .Set("starDelay", 0.5f)
                .Set("formulaText", Add<TMP_Text>(t, "Formula"))
                .Set("startPoint", Add<RectTransform>(t, "StartPoint"))
                .Set("scaleCurve", new AnimationCurve())
                .Set("scaleCurveLight", new AnimationCurve())
                .Set("gradient", new Gradient())
                .Set("lights", Enumerable.Range(0, 8).Select(i => Add<Image>(t, "Light" + i)).ToArray())
                .Set("lightsSprites", new Sprite[4])
                .Set("lightImage", Add<Image>(t, "LightImage"))
                .Set("_blackForeground", Fader(t, "BlackForeground"))
                .Set("_textColor", Fader(t, "TextColor"))
                .Set("_starPool", stars);
        }

        /// <summary>
        /// Builds one place under "Player{index}"; index is the 1-based place number given to
        /// FruitsPlayerMain and to the buttons.
        /// </summary>
        private static PlayerView Player(Transform parent, int index, TooltipsList tooltips, TooltipController tooltip)
        {
            var view = new PlayerView();
            var main = Add<FruitsPlayerMain>(parent, "Player" + index);
            Transform p = main.transform;
            view.Buttons = Add<PlayerButtons>(p, "Buttons");
            view.Buttons.PlayerIndex = index;
            main.Set("index", index).Set("device", view.Buttons)
                .Set("winTarget", Add<RectTransform>(p, "WinTarget"))
                .Set("_tooltipsList", tooltips);
            // Reads the Formula text that Tooltip() gave the place's tooltip controller.
            view.Tooltip = tooltip.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == "Formula");

            var player = Add<FruitPlayer>(p, "FruitPlayer");
            var error = Anim(p, "ErrorPopup");
            view.Error = Add<TMP_Text>(error.transform, "Text");
            // The Credits display's text is discarded; the view reads the balance from the
            // separate Balance text.
            player.Set("idText", Add<TMP_Text>(p, "Id"))
                .Set("_balance", Digits(p, "Credits", out _))
                .Set("_balanceReal", view.Balance = Add<TMP_Text>(p, "Balance"))
                .Set("_errorPopup", error)
                .Set("_tError", view.Error)
                .Set("_tPlay", view.Start = Add<TMP_Text>(p, "StartText"))
                .Set("_riskGame", view.RiskGame = Add<RectTransform>(p, "RiskGame").gameObject)
                .Set("_normalGame", Add<RectTransform>(p, "NormalGame").gameObject)
                .Set("_takeOrRiskMsg", Anim(p, "TakeOrRisk"));

            var status = Add<FruitPlayerStatus>(p, "Status");
            // The status data type is a non-public nested type, so it is found by reflection and a
            // List of it built with MakeGenericType, giving _items a list of its own element type.
            Type dataType = typeof(FruitPlayerStatus).GetNestedType("FruitPlayerStatusData", System.Reflection.BindingFlags.NonPublic);
            var items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(dataType));
            view.StatusPanels = new[] { EFruitPlayerStatus.Ready, EFruitPlayerStatus.Wait, EFruitPlayerStatus.Play, EFruitPlayerStatus.Win, EFruitPlayerStatus.Lose }
                .Select(s =>
                {
                    var panel = Add<Image>(status.transform, s.ToString());
                    panel.gameObject.SetActive(false);
                    // The true argument lets Activator use a non-public constructor; each entry
                    // lists only its own status.
                    items.Add(Activator.CreateInstance(dataType, true)
                        .Set("types", new System.Collections.Generic.List<EFruitPlayerStatus> { s })
                        .Set("panel", panel.gameObject).Set("image", panel).Set("color", Color.white)
                        .Set("anim", Anim(panel.transform, "Anim")));
                    return panel.gameObject;
                }).ToArray();
            status.Set("_items", items).Set("_openAnim", new AnimationCurve()).Set("_closeAnim", new AnimationCurve())
                .Set("_timeAnim", 0.2f).Set("_alpha", status.gameObject.AddComponent<CanvasGroup>());

            // view.Win receives the front text of the win digits.
            Add<FruitPlayerWin>(p, "Win").Set("_win", Digits(p, "WinDigits", out view.Win));
            Add<FruitPlayerRiskGameNum>(p, "RiskNum").Set("_doubleText", view.Double = Add<TMP_Text>(p, "DoubleText"));
            Add<PlayerWaitPlate>(p, "WaitPlate").Set("_showAnim", Anim(p, "WaitPlateAnim"))
                .Set("_waitText", Add<TMP_Text>(p, "WaitText")).Set("_readyText", Add<TMP_Text>(p, "ReadyText"))
                .Set("_totalBetText", view.TotalBet = Add<TMP_Text>(p, "TotalBet"));
            // Order matters: index 0 goes to _bigWin and index 1 to _win below.
            view.WinPopups = new[] { Anim(p, "BigWin").gameObject, Anim(p, "YouWin").gameObject };
            Add<WinPopup>(p, "WinPopup").Set("_animator", Anim(p, "WinPopupAnim"))
                .Set("_bigWin", view.WinPopups[0]).Set("_win", view.WinPopups[1]);

            var popups = Add<PlayerPopupController>(p, "Popups");
            // One popup per EGameEventType: Animator ones for cash in and cash out, Spine ones for
            // jackpot and final bonus.
            popups.Set("_bindOnGameEvent", true).Set("popups", new System.Collections.Generic.List<APlayerPopup>
            {
                Popup<PlayerPopupAnimator>(popups.transform, EGameEventType.CashIn).Set("anim", Add<Animator>(popups.transform, "CashInAnim")).Set("timeAnim", 2f).Set("timeDisable", 0.5f),
                Popup<PlayerPopupAnimator>(popups.transform, EGameEventType.CashOut).Set("anim", Add<Animator>(popups.transform, "CashOutAnim")).Set("timeAnim", 2f).Set("timeDisable", 0.5f),
                Popup<PlayerPopupSpine>(popups.transform, EGameEventType.Jackpot).Set("anim", Add<SkeletonGraphic>(popups.transform, "JackpotAnim")).Set("timeAnim", 3f),
                Popup<PlayerPopupSpine>(popups.transform, EGameEventType.FinalBonus).Set("anim", Add<SkeletonGraphic>(popups.transform, "FinalBonusAnim")).Set("timeAnim", 3f)
            });
            // Collects inactive children too, in the order the popups were added.
            view.Popups = popups.GetComponentsInChildren<APlayerPopup>(true).Select(x => x.gameObject).ToArray();

            foreach (int id in AStatePlayerBaseFruit.BetSectors)
            {
                // Bet sector ids start at 1 and fruits at 0, so sector id 1 maps to Cherry.
                var fruit = (EFruitsType)(id - 1);
                var selector = Anim(p, $"Sector{id}Selector");
                view.Sectors.Add((fruit.ToString(), selector.gameObject));
                var sector = Add<FruitPlayerSectorBet>(p, "Sector" + id).Set("_sectorId", id).Set("_selectorEnable", selector)
                    .Set("_activeAnim", Anim(p, $"Sector{id}Active")).Set("_winAnim", Anim(p, $"Sector{id}Win"));
                var count = Add<TMP_Text>(sector.transform, "Count");
                view.BetCounts.Add((fruit, count));
                sector.gameObject.AddComponent<FruitPlayerSectorBetCount>().Set("_fruitsType", fruit)
                    .Set("_changeValueAnim", Anim(p, $"Sector{id}Change")).Set("_valueText", count);
            }

            // Game buttons, then risk buttons, then the cancel sector, all built as buttons with
            // click, active and disabled animations.
            foreach (int id in AStatePlayerBaseFruit.GameButtonsSectors.Concat(AStatePlayerBaseFruit.RiskSectors).Append(AStatePlayerBaseFruit.CancelSector))
            {
                var selector = Anim(p, $"Sector{id}Selector");
                // 101, 102 and 120 get fixed names and the rest take their ERiskButtonType name,
                // so 112 becomes "Double"; an id outside the enum would show as its number.
                view.Sectors.Add((id switch { 101 => "Clear", 102 => "Start", 120 => "Cancel", _ => ((ERiskButtonType)id).ToString() }, selector.gameObject));
                Add<FruitPlayerSectorButton>(p, "Sector" + id).Set("_sectorId", id).Set("_selectorEnable", selector)
                    .Set("_clickAnim", Anim(p, $"Sector{id}Click")).Set("_activeAnim", Anim(p, $"Sector{id}Active")).Set("_disableObj", Anim(p, $"Sector{id}Disabled"));
            }

            return view;
        }

        private static T Popup<T>(Transform parent, EGameEventType type) where T : APlayerPopup
        {
            // The popup object takes the event type's name and gets Title and Value child texts.
            var popup = Add<T>(parent, type.ToString());
            return popup.Set("tTitle", Add<TMP_Text>(popup.transform, "Title")).Set("tValue", Add<TMP_Text>(popup.transform, "Value")).Set("popupType", type);
        }
    }
}
