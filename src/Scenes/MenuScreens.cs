/*
 * Builds the bootstrap scene's menu UI in code, one method per screen. Build calls each method
 * with the UIController's transform as root. Each method creates its screen's component, lays out
 * panels, buttons, labels and lists with the SceneParts helpers, sets colours, sprites and a few
 * click listeners, and returns the component for Build to store on the controller. A trailing
 * false on a helper is how a panel starts hidden. Most button names carry their screen, as in
 * CareerBackButton or PinOKButton. Where a name repeats, such as LapsText, a parent/child path
 * tells the copies apart when more than one is active.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// The screens of BootstrapScene, under the UIController that shows them. Each screen's component sits
/// on an always active object; what it shows and hides lives under the panels it toggles, so a hidden
/// screen shows nothing. Popups no code hides at the start are made hidden.
/// </summary>
internal static class MenuScreens
{
    /// <summary>
    /// One colour marks the player's own text on the connection screen, the career standings and
    /// the race results.
    /// </summary>
    private static readonly Color PlayerTextColor = Color.yellow;

    /// <summary>
    /// Every screen except the news popup is stored in a UIController field; the race-setup screen
    /// goes into CreateQuickRaceUI. No reference to NewsUI is kept here.
    /// </summary>
    public static void Build(UIController ui)
    {
        Transform root = ui.transform;
        ui.TopHUDUIInstance = TopHud(root);
        ui.LoginUIInstance = Login(root);
        ui.MainMenuUIInstance = MainMenu(root);
        ui.CreateQuickRaceUI = CreateRace(root);
        ui.PrivateRacesUIInstance = PrivateRaces(root);
        ui.MultiplayerUIInstance = Multiplayer(root);
        ui.LobbyUIInstance = Lobby(root);
        ui.CareerModeUIInstance = CareerMode(root);
        ui.StoreUIInstance = Store(root);
        ui.InRaceInstance = InRace(root);
        ui.EndOfRaceUIInstance = EndOfRace(root);
        ui.AppUpdateRequiredUIInstance = AppUpdateRequired(root);
        ui.SettingsUIInstance = Settings(root);
        ui.EnterNameUIInstance = EnterName(root);
        News(root);
        ui.BottomHUDUIInstance = BottomHud(root);
    }

    private static TopHUDUI TopHud(Transform root)
    {
        TopHUDUI hud = Ui<TopHUDUI>(root, "TopHUDUI");
        // The top bar's panel passes no false, unlike the popups below. Its two count labels get
        // no fixed text.
        hud.TopHUDBg = Panel(hud.transform, "TopHUDBg");
        Transform bar = hud.TopHUDBg.transform;
        hud.BackButton = ButtonNode(bar, "BackButton", "Back");
        hud.HomeButton = ButtonNode(bar, "HomeButton", "Home");
        hud.RestartButton = ButtonNode(bar, "RestartButton", "Restart");
        hud.VolumeButton = ButtonNode(bar, "VolumeButton", "Volume");
        hud.SettingsButton = ButtonNode(bar, "SettingsButton", "Settings");
        hud.PlayerCountText = Label(bar, "PlayerCountText");
        hud.RunningRacesCountText = Label(bar, "RunningRacesCountText");
        return hud;
    }

    private static BottomHUDUI BottomHud(Transform root)
    {
        BottomHUDUI hud = Ui<BottomHUDUI>(root, "BottomHUDUI");
        // Both labels sit directly on the component's object, with no panel between.
        hud.VersionText = Label(hud.transform, "VersionText");
        hud.PlayerUsernameText = Label(hud.transform, "PlayerUsernameText");
        return hud;
    }

    private static LoginUI Login(Transform root)
    {
        LoginUI login = Ui<LoginUI>(root, "LoginUI");
        // LoginButtonsBg is stored as a GameObject, not as the panel component, and its two
        // buttons are its children.
        login.LoginButtonsBg = Panel(login.transform, "LoginButtonsBg").gameObject;
        login.GuestLoginButton = ButtonNode(login.LoginButtonsBg.transform, "GuestLoginButton", "Play as guest");
        login.FacebookLoginButton = ButtonNode(login.LoginButtonsBg.transform, "FacebookLoginButton", "Log in with Facebook");
        return login;
    }

    private static MainMenuUI MainMenu(Transform root)
    {
        MainMenuUI menu = Ui<MainMenuUI>(root, "MainMenuUI");
        // MainMenuBg starts hidden, and the six buttons under it show and hide with it.
        menu.MainMenuBg = Panel(menu.transform, "MainMenuBg", false).gameObject;
        Transform bg = menu.MainMenuBg.transform;
        menu.HotLapsButton = ButtonNode(bg, "HotLapsButton", "Hot laps");
        menu.SinglePlayerButton = ButtonNode(bg, "SinglePlayerButton", "Single player");
        menu.MultiplayerButton = ButtonNode(bg, "MultiplayerButton", "Multiplayer");
        menu.CareerModeButton = ButtonNode(bg, "CareerModeButton", "Career");
        menu.GarageButton = ButtonNode(bg, "GarageButton", "Garage");
        menu.StoreButton = ButtonNode(bg, "StoreButton", "Store");
        return menu;
    }

    /// <summary>
    /// Race setup. CreateRaceUI finds the chosen track and car type by child index and toggle name,
    /// so the toggles are named after and ordered like RaceTrack and CarType. The sliders and the
    /// leaderboard button are wired here, as the scene wired them.
    /// </summary>
    private static CreateRaceUI CreateRace(Transform root)
    {
        // The race-setup screen. The whole setup panel starts hidden.
        CreateRaceUI setup = Ui<CreateRaceUI>(root, "CreateRaceUI");
        setup.CreateRacePanelTransform = UiNode(setup.transform, "CreateRacePanel", false);
        Transform panel = setup.CreateRacePanelTransform;

        // The scrollbar is a sibling of the track group, not inside it. Only the track toggles are
        // the group's children, which keeps child index equal to position in the track list.
        setup.TrackSelectionScrollbar = Ui<Scrollbar>(panel, "TrackSelectionScrollbar");
        setup.TrackToggleGroup = Group(panel, "TrackToggleGroup");
        // Enum.GetValues yields tracks sorted by numeric value, and toggles are added in that
        // order, so the n-th child is the n-th value. Each toggle is named with the raw enum name
        // and labelled with BeautifyTrackName's form.
        foreach (DirtTrackinConstants.RaceTrack track in Enum.GetValues(typeof(DirtTrackinConstants.RaceTrack)))
        {
            Toggle toggle = ToggleNode(setup.TrackToggleGroup.transform, track.ToString(), RaceHelpers.BeautifyTrackName(track.ToString()), setup.TrackToggleGroup);
            // These are the four tracks the store sells. Each gets a PurchasableTrack holding its
            // track, with a LockImage panel labelled "Locked" inside the toggle.
            if (track == DirtTrackinConstants.RaceTrack.TheClip || track == DirtTrackinConstants.RaceTrack.SniperSpeedway
                || track == DirtTrackinConstants.RaceTrack.CushionPushinRaceway || track == DirtTrackinConstants.RaceTrack.SlideJobCity)
            {
                PurchasableTrack purchasable = toggle.gameObject.AddComponent<PurchasableTrack>();
                purchasable.TrackName = track;
                purchasable.LockImage = Panel(toggle.transform, "LockImage");
                Label(purchasable.LockImage.transform, "LockText", "Locked");
            }
        }

        setup.CarTypeToggleGroup = Group(panel, "CarTypeToggleGroup");
        // The car-type toggles are named by the car-type name constants, in the order Late model,
        // Modified, Street stock.
        ToggleNode(setup.CarTypeToggleGroup.transform, DirtTrackinConstants.LATE_MODEL, "Late model", setup.CarTypeToggleGroup);
        ToggleNode(setup.CarTypeToggleGroup.transform, DirtTrackinConstants.MODIFIED, "Modified", setup.CarTypeToggleGroup);
        ToggleNode(setup.CarTypeToggleGroup.transform, DirtTrackinConstants.STREETSTOCK, "Street stock", setup.CarTypeToggleGroup);

        setup.LapsText = Label(panel, "LapsText");
        setup.LapsSlider = SliderNode(panel, "LapsSlider", DirtTrackinConstants.MINIMUM_NUMBER_OF_LAPS, DirtTrackinConstants.MAXIMUM_NUMBER_OF_LAPS, true);
        // The listener drops the new value and calls SetNumberOfLaps with no argument on each
        // change. The difficulty slider works the same way with SetAIDifficulty.
        setup.LapsSlider.onValueChanged.AddListener(laps => setup.SetNumberOfLaps());
        setup.DifficultyText = Label(panel, "DifficultyText");
        // The difficulty range runs from 0 to Insane's numeric value, cast to float.
        setup.DifficultySlider = SliderNode(panel, "DifficultySlider", 0f, (float)DirtTrackinConstants.AIDifficultyLevel.Insane, true);
        setup.DifficultySlider.onValueChanged.AddListener(level => setup.SetAIDifficulty());

        setup.ChoseRaceAndTrackButton = ButtonNode(panel, "ChoseRaceAndTrackButton", "Race");
        // The Race button's caption is stored separately from the button.
        setup.ChoseRaceAndTrackBtnText = Caption(setup.ChoseRaceAndTrackButton);
        // The leaderboard button is not stored on CreateRaceUI; only this click listener ties it
        // to LoadLeaderboard.
        ButtonNode(panel, "LeaderboardButton", "Leaderboard").onClick.AddListener(setup.LoadLeaderboard);

        // The leaderboard view starts hidden inside the already hidden setup panel, and its
        // loading image, loading text and list are its children.
        setup.LeaderboardViewTransform = UiNode(panel, "LeaderboardView", false);
        Transform view = setup.LeaderboardViewTransform;
        setup.LeaderboardTitleText = Label(view, "LeaderboardTitleText");
        setup.CloseLeaderboardButton = ButtonNode(view, "CloseLeaderboardButton", "Close");
        setup.LoadingLeaderboardDataImage = Panel(view, "LoadingLeaderboardDataImage");
        setup.LoadingLeaderboardDataText = Label(view, "LoadingLeaderboardDataText");
        setup.LeaderboardDataItemInstance = LeaderboardRow(ListNode(view, "LeaderboardList").content);
        return setup;
    }

    /// <summary>The row a leaderboard list starts with and clones as it grows.</summary>
    private static LeaderboardDataItem LeaderboardRow(Transform list)
    {
        // The row is made inside the content of the list it belongs to; CreateRace and EndOfRace
        // each make their own.
        LeaderboardDataItem row = Ui<LeaderboardDataItem>(list, "LeaderboardRow");
        row.NameText = Label(row.transform, "NameText");
        row.BestLapText = Label(row.transform, "BestLapText");
        return row;
    }

    private static PrivateRacesUI PrivateRaces(Transform root)
    {
        PrivateRacesUI form = Ui<PrivateRacesUI>(root, "PrivateRacesUI");
        // Shown at the load, as PrivateRacesUI's OnEnable takes the OK button's label from it.
        form.BgImage = Panel(form.transform, "PrivateRacesBg");
        Transform bg = form.BgImage.transform;
        form.RaceNameInputField = InputNode(bg, "RaceNameInputField", "Race name");
        form.RacePasswordInputField = InputNode(bg, "RacePasswordInputField", "PIN");
        // The notice starts hidden, with its text set here.
        form.InappropriateNameText = Label(bg, "InappropriateNameText", "That name is not allowed.", false);
        form.OKButton = ButtonNode(bg, "PrivateRaceOKButton", "OK");
        return form;
    }

    private static MultiplayerUI Multiplayer(Transform root)
    {
        MultiplayerUI multiplayer = Ui<MultiplayerUI>(root, "MultiplayerUI");
        // Only the five menu buttons live under MultiplayerMainMenu. The connection panel is a
        // separate child of MultiplayerUI, so hiding the menu does not hide it.
        multiplayer.MultiplayerMainMenu = Panel(multiplayer.transform, "MultiplayerMainMenu", false);
        Transform menu = multiplayer.MultiplayerMainMenu.transform;
        multiplayer.CreateQuickRaceButton = ButtonNode(menu, "CreateQuickRaceButton", "Create race");
        multiplayer.JoinRandomRaceButton = ButtonNode(menu, "JoinRandomRaceButton", "Join random race");
        // The captions of the two join buttons are stored as separate fields next to their
        // buttons.
        multiplayer.JoinRandomRaceButtonText = Caption(multiplayer.JoinRandomRaceButton);
        multiplayer.GoToLobbyButton = ButtonNode(menu, "GoToLobbyButton", "Races lobby");
        multiplayer.CreatePrivateRaceButton = ButtonNode(menu, "CreatePrivateRaceButton", "Create private race");
        multiplayer.JoinPrivateRaceButton = ButtonNode(menu, "JoinPrivateRaceButton", "Private races lobby");
        multiplayer.JoinPrivateRaceButtonText = Caption(multiplayer.JoinPrivateRaceButton);
        multiplayer.RaceConnectionPanelUI = RaceConnection(multiplayer.transform);
        return multiplayer;
    }

    /// <summary>The connection screen of an online race; shown by switching its own object on.</summary>
    private static RaceConnectionPanel RaceConnection(Transform parent)
    {
        // The panel's own object passes false, and every element below is under it, so all of them
        // appear and vanish together.
        RaceConnectionPanel connection = Ui<RaceConnectionPanel>(parent, "RaceConnectionPanel", false);
        Transform panel = connection.transform;
        // Normal text is white, and the player's own row uses the shared player colour.
        connection.NormalTextColor = Color.white;
        connection.MyPlayerTextColor = PlayerTextColor;
        connection.CloseButton = ButtonNode(panel, "ConnectionCloseButton", "Leave");

        connection.PleaseWait = Panel(panel, "PleaseWait");
        Label(connection.PleaseWait.transform, "PleaseWaitText", "Please wait...");
        // AutoScroller goes on the scrollbar's object and is given that same object's Scrollbar.
        AutoScroller busy = Ui<Scrollbar>(connection.PleaseWait.transform, "PleaseWaitScrollbar").gameObject.AddComponent<AutoScroller>();
        busy.ScrollbarInstance = busy.GetComponent<Scrollbar>();

        connection.CarAndTrackTextsBg = UiNode(panel, "CarAndTrackTexts");
        connection.TrackNameText = Label(connection.CarAndTrackTextsBg, "TrackNameText");
        connection.CarTypeText = Label(connection.CarAndTrackTextsBg, "CarTypeText");
        connection.NumOfLapsText = Label(connection.CarAndTrackTextsBg, "NumOfLapsText");
        connection.RoomIdText = Label(connection.CarAndTrackTextsBg, "RoomIdText");

        connection.ConnectedPlayersScrollRect = ListNode(panel, "ConnectedPlayers");
        // One row per player slot, NUMBER_OF_PLAYERS in all. Each row gets a ReadyToRaceUIElement
        // with name, ready and underline labels, plus a "Host" label whose object is stored. The
        // array keeps row order.
        connection.ReadyToRaceUIElements = Rows(connection.ConnectedPlayersScrollRect.content, "Racer", DirtTrackinConstants.NUMBER_OF_PLAYERS)
            .Select(row =>
            {
                ReadyToRaceUIElement racer = row.gameObject.AddComponent<ReadyToRaceUIElement>();
                racer.PlayerNameText = Label(row, "PlayerNameText");
                racer.IsReadyToRaceText = Label(row, "IsReadyToRaceText");
                racer.UnderlineText = Label(row, "UnderlineText");
                racer.RaceHostGameObject = Label(row, "RaceHost", "Host").gameObject;
                return racer;
            })
            .ToArray();

        connection.StartRaceButton = ButtonNode(panel, "StartRaceButton", "Ready");
        // FadeInOut fades the Ready button's Image in FadeOut mode, with AnimateIfNotInterectable
        // set.
        FadeInOut pulse = connection.StartRaceButton.gameObject.AddComponent<FadeInOut>();
        pulse.ImageToFade = connection.StartRaceButton.GetComponent<Image>();
        pulse.AnimateIfNotInterectable = true;
        pulse.FadeTypeMode = FadeInOut.FadeType.FadeOut;
        connection.ForceStartRaceButton = ButtonNode(panel, "ForceStartRaceButton", "Start now");

        // CreatingRace starts hidden, with its message and fill image inside it.
        connection.CreatingRaceRectTransform = UiNode(panel, "CreatingRace", false);
        connection.CreatingRaceMessageText = Label(connection.CreatingRaceRectTransform, "CreatingRaceMessageText");
        connection.LoadingFillImage = Panel(connection.CreatingRaceRectTransform, "LoadingFillImage");

        // The PIN panel sits under the connection panel, so it cannot be active while that panel
        // is off; its own background also starts hidden.
        connection.JoinPrivateRacePanel = JoinPrivateRace(panel);
        return connection;
    }

    private static JoinPrivateRacePanel JoinPrivateRace(Transform parent)
    {
        JoinPrivateRacePanel pin = Ui<JoinPrivateRacePanel>(parent, "JoinPrivateRacePanel");
        pin.PanelBg = Panel(pin.transform, "JoinPrivateRaceBg", false).gameObject;
        Transform bg = pin.PanelBg.transform;
        pin.PinInputField = InputNode(bg, "PinInputField", "PIN");
        // The wrong-PIN notice starts hidden and empty.
        pin.WrongPinText = Label(bg, "WrongPinText", "", false);
        pin.OKButton = ButtonNode(bg, "PinOKButton", "OK");
        pin.CancelButton = ButtonNode(bg, "PinCancelButton", "Cancel");
        return pin;
    }

    private static LobbyUI Lobby(Transform root)
    {
        LobbyUI lobby = Ui<LobbyUI>(root, "LobbyUI");
        lobby.LobbyBg = Panel(lobby.transform, "LobbyBg", false).gameObject;
        Transform rooms = ListNode(lobby.LobbyBg.transform, "RoomList").content;
        // Room buttons are numbered from 1, so with NUMBER_OF_PLAYERS at 4 they would be
        // RoomButton1 to RoomButton4, all with empty captions. RoomButtonTexts holds their
        // captions in the same order, so index i of both arrays is one room.
        lobby.RoomButtons = Enumerable.Range(1, DirtTrackinConstants.NUMBER_OF_PLAYERS)
            .Select(i => ButtonNode(rooms, "RoomButton" + i, ""))
            .ToArray();
        lobby.RoomButtonTexts = lobby.RoomButtons.Select(Caption).ToArray();
        return lobby;
    }

    private static CareerModeUI CareerMode(Transform root)
    {
        CareerModeUI career = Ui<CareerModeUI>(root, "CareerModeUI");
        // Other drivers are white in the standings, and the player uses the shared player colour.
        career.AITextColor = Color.white;
        career.PlayerTextColor = PlayerTextColor;
        // Nine sprites, one per car type and level, each a named placeholder from Icon.
        career.SSEasySprite = Icon("StreetStock_Easy");
        career.SSMidSprite = Icon("StreetStock_Medium");
        career.SSHardSprite = Icon("StreetStock_Hard");
        career.ModsEasySprite = Icon("Modified_Easy");
        career.ModsMidSprite = Icon("Modified_Medium");
        career.ModsHardSprite = Icon("Modified_Hard");
        career.LMEasySprite = Icon("LateModel_Easy");
        career.LMMidSprite = Icon("LateModel_Medium");
        career.LMHardSprite = Icon("LateModel_Hard");
        career.BgGameObject = Panel(career.transform, "CareerModeBg", false).gameObject;
        Transform bg = career.BgGameObject.transform;
        career.CurrentStageText = Label(bg, "CurrentStageText");
        career.CurrentWeekText = Label(bg, "CurrentWeekText");
        career.SeriesIconImage = Panel(bg, "SeriesIconImage");
        career.InstructionsText = Label(bg, "InstructionsText", "Finish first after 20 races to unlock the next series.");
        // The standings get one row more than NUMBER_OF_AI_CARS_IN_CAREER_MODE, so 9 would give 10
        // rows. Each row gets a CareerModePositionElement with name and points labels, in row
        // order.
        career.CareerModePositions = Rows(bg, "Standing", DirtTrackinConstants.NUMBER_OF_AI_CARS_IN_CAREER_MODE + 1)
            .Select(row =>
            {
                CareerModePositionElement standing = row.gameObject.AddComponent<CareerModePositionElement>();
                standing.DriverNameText = Label(row, "DriverNameText");
                standing.DriverPointsText = Label(row, "DriverPointsText");
                return standing;
            })
            .ToArray();

        career.NextRaceButton = ButtonNode(bg, "NextRaceButton", "Next Race");
        career.NextRaceButtonText = Caption(career.NextRaceButton);
        career.NextRaceButtonImage = career.NextRaceButton.GetComponent<Image>();
        // TextFadeInOut fades the button's caption, not its image, in FadeOut mode.
        TextFadeInOut pulse = career.NextRaceButton.gameObject.AddComponent<TextFadeInOut>();
        pulse.TextToFade = career.NextRaceButtonText;
        pulse.AnimateIfNotInterectable = true;
        pulse.FadeTypeMode = TextFadeInOut.FadeType.FadeOut;
        career.BackButton = ButtonNode(bg, "CareerBackButton", "Back");
        career.RestartCareerModeButton = ButtonNode(bg, "RestartCareerModeButton", "Restart career");

        // The delete confirmation starts hidden inside the career background, so it can show only
        // while that background does.
        career.DeleteAllProgressParentBg = Panel(bg, "DeleteAllProgressBg", false).gameObject;
        Transform confirm = career.DeleteAllProgressParentBg.transform;
        career.DeleteAllCareerModeProgressButton = ButtonNode(confirm, "DeleteAllCareerModeProgressButton", "Delete");
        career.CancelDeleteAllCareerModeProgressButton = ButtonNode(confirm, "CancelDeleteAllCareerModeProgressButton", "Cancel");
        return career;
    }

    /// <summary>A placeholder sprite named after what it shows.</summary>
    private static Sprite Icon(string name)
    {
        // Every icon texture is 1×1, and the sprite covers all of it with its pivot at (0, 0); the
        // texture name is the only thing that differs between icons.
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
    }

    /// <summary>The store and the locked-track popup; each entry sells one SKU.</summary>
    private static StoreUI Store(Transform root)
    {
        StoreUI store = Ui<StoreUI>(root, "StoreUI");
        store.StoreBackground = Panel(store.transform, "StoreBackground", false).gameObject;
        Transform bg = store.StoreBackground.transform;
        // Each entry takes one value from each of the two SKU enums. The first four sell the four
        // lockable tracks and the last sells all four together.
        store.PurchaseTheClipTrackItem = StoreItem(bg, "PurchaseTheClipTrackItem", "The Clip", DirtTrackinConstants.AndroidSKUs.thecliptrack, DirtTrackinConstants.AppStoreSKUs.TheClipTrack);
        store.PurchaseSniperSpeedwayTrackItem = StoreItem(bg, "PurchaseSniperSpeedwayTrackItem", "Sniper Speedway", DirtTrackinConstants.AndroidSKUs.sniperspeedway, DirtTrackinConstants.AppStoreSKUs.SniperSpeedwayTrack);
        store.PurchaseSlideJobTrackItem = StoreItem(bg, "PurchaseSlideJobTrackItem", "Slide Job City", DirtTrackinConstants.AndroidSKUs.slidejobcity, DirtTrackinConstants.AppStoreSKUs.SlideJobCityTrack);
        store.PurchaseCushinPushinTrackItem = StoreItem(bg, "PurchaseCushinPushinTrackItem", "Cushin' Pushin Raceway", DirtTrackinConstants.AndroidSKUs.cushionpushinraceway, DirtTrackinConstants.AppStoreSKUs.CushionPushinRacewayTrack);
        store.PurchaseAllTracksItem = StoreItem(bg, "PurchaseAllTracksItem", "All four tracks", DirtTrackinConstants.AndroidSKUs.clip_sniper_slide_cushin_pack, DirtTrackinConstants.AppStoreSKUs.UnlockFirstFourTracks);

        // The popup is a separate child of StoreUI, not under StoreBackground, so it can show
        // while the store itself is hidden.
        store.StorePopupGameObject = Panel(store.transform, "StorePopup", false).gameObject;
        Transform popup = store.StorePopupGameObject.transform;
        store.OpenStoreButton = ButtonNode(popup, "OpenStoreButton", "Open store");
        store.ClosePopupButton = ButtonNode(popup, "ClosePopupButton", "Close");
        return store;
    }

    /// <summary>A store entry: the entry itself and its buy button both buy.</summary>
    private static ItemForSale StoreItem(Transform parent, string name, string title, DirtTrackinConstants.AndroidSKUs androidSKU, DirtTrackinConstants.AppStoreSKUs appStoreSKU)
    {
        Button entry = ButtonNode(parent, name, title);
        ItemForSale item = entry.gameObject.AddComponent<ItemForSale>();
        item.AndroidSKUInstance = androidSKU;
        item.AppStoreSKUInstance = appStoreSKU;
        item.ItemName = Caption(entry);
        item.PriceText = Label(entry.transform, "PriceText");
        // The buy button's name replaces "Item" with "Button", so "PurchaseTheClipTrackItem" gives
        // "PurchaseTheClipTrackButton". Replace changes every occurrence, and each name here has
        // just one. PriceText and the buy button both sit inside the entry button.
        item.PurchaseButton = ButtonNode(entry.transform, name.Replace("Item", "Button"), "Buy");
        return item;
    }

    /// <summary>The race panel: laps, countdown, camera button, pedals and the steering controls.</summary>
    private static InRaceUI InRace(Transform root)
    {
        InRaceUI race = Ui<InRaceUI>(root, "InRaceUI");
        race.InRaceBg = UiNode(race.transform, "InRaceBg", false).gameObject;
        Transform bg = race.InRaceBg.transform;
        race.LapsText = Label(bg, "LapsText");
        // TimerAnimation is added to the countdown label's own object.
        race.TimerAnimationInstance = Label(bg, "CountdownText").gameObject.AddComponent<TimerAnimation>();
        race.CameraButton = ButtonNode(bg, "CameraButton", "Camera");
        // Control<T> returns the added component, so each arrow's direction is set on it at once.
        race.LeftArrowButton = Control<ArrowDirectionButton>(bg, "LeftArrowButton", "Left");
        race.LeftArrowButton.arrowDirection = ArrowDirectionButton.Direction.Left;
        race.RightArrowButton = Control<ArrowDirectionButton>(bg, "RightArrowButton", "Right");
        race.RightArrowButton.arrowDirection = ArrowDirectionButton.Direction.Right;
        race.SteeringWheel = Control<SteeringWheel>(bg, "SteeringWheel", "Wheel");
        // The pedals are created but not stored on InRaceUI.
        Control<BreakPedal>(bg, "BreakPedal", "Brake");
        Control<GasPedal>(bg, "GasPedal", "Gas");
        return race;
    }

    private static EndOfRaceUI EndOfRace(Transform root)
    {
        EndOfRaceUI end = Ui<EndOfRaceUI>(root, "EndOfRaceUI");
        end.NormalTextColor = Color.white;
        end.MyPlayerTextColor = PlayerTextColor;
        end.EndOfRaceBgRectTransform = UiNode(end.transform, "EndOfRaceBg", false);
        Transform bg = end.EndOfRaceBgRectTransform;
        end.TrackNameText = Label(bg, "TrackNameText");
        end.CarTypeText = Label(bg, "CarTypeText");
        end.BestEverLapTimeText = Label(bg, "BestEverLapTimeText");

        end.HotLapsEndOfRaceUI = UiNode(bg, "HotLapsResults");
        // Five best-lap rows. Lap numbers and lap times are built from the same rows, so index i
        // of both arrays is one row.
        RectTransform[] laps = Rows(end.HotLapsEndOfRaceUI, "BestLap", 5);
        end.HotLapsLapNumbersTexts = laps.Select(row => Label(row, "LapNumberText")).ToArray();
        end.HotLapsBestLapsTexts = laps.Select(row => Label(row, "LapTimeText")).ToArray();

        end.SinglePlayerEndOfRaceUI = UiNode(bg, "SinglePlayerResults");
        // Single-player places number one more than NUMBER_OF_AI_CARS, and multiplayer finishers
        // number NUMBER_OF_PLAYERS. Each text array follows its rows' order.
        RectTransform[] places = Rows(end.SinglePlayerEndOfRaceUI, "Place", DirtTrackinConstants.NUMBER_OF_AI_CARS + 1);
        end.SingePlayerNameTexts = places.Select(row => Label(row, "DriverNameText")).ToArray();
        end.SingePlayerBestLapTexts = places.Select(row => Label(row, "BestLapText")).ToArray();
        // The next-career-race button lives inside the single-player results, so it shows only
        // with them.
        end.NextCareerRaceButton = ButtonNode(end.SinglePlayerEndOfRaceUI, "NextCareerRaceButton", "Next career race");

        end.MultiPlayerEndOfRaceUI = UiNode(bg, "MultiPlayerResults");
        RectTransform[] finishers = Rows(end.MultiPlayerEndOfRaceUI, "Finisher", DirtTrackinConstants.NUMBER_OF_PLAYERS);
        end.MultiPlayerNameTexts = finishers.Select(row => Label(row, "DriverNameText")).ToArray();
        end.MultiPlayerBestLapTexts = finishers.Select(row => Label(row, "BestLapText")).ToArray();
        end.MultiPlayerTotalTimeTexts = finishers.Select(row => Label(row, "TotalTimeText")).ToArray();

        end.LeaderboardTitleText = Label(bg, "LeaderboardTitleText");
        end.LoadingLeaderboardDataImage = Panel(bg, "LoadingLeaderboardDataImage");
        end.LoadingLeaderboardDataText = Label(bg, "LoadingLeaderboardDataText");
        end.LeaderboardDataItemInstance = LeaderboardRow(ListNode(bg, "LeaderboardList").content);

        // The end-of-series popup is a child of EndOfRaceUI, not of EndOfRaceBg, so it does not
        // depend on the results panel being shown. Its own background starts hidden.
        end.EndOfRaceCareerUIInstance = Ui<EndOfRaceCareerUI>(end.transform, "EndOfRaceCareerUI");
        EndOfRaceCareerUI popup = end.EndOfRaceCareerUIInstance;
        popup.BGImage = Panel(popup.transform, "EndOfSeriesBg", false);
        popup.TitleText = Label(popup.BGImage.transform, "TitleText", "Series over");
        popup.Message1Text = Label(popup.BGImage.transform, "Message1Text");
        popup.Message2Text = Label(popup.BGImage.transform, "Message2Text");
        popup.CarTypeImage = Panel(popup.BGImage.transform, "CarTypeImage");
        popup.CloseButton = ButtonNode(popup.BGImage.transform, "EndOfSeriesCloseButton", "Close");
        return end;
    }

    private static AppUpdateRequiredUI AppUpdateRequired(Transform root)
    {
        AppUpdateRequiredUI update = Ui<AppUpdateRequiredUI>(root, "AppUpdateRequiredUI");
        // The update background starts hidden, and the download button is inside it.
        update.BgImage = Panel(update.transform, "AppUpdateRequiredBg", false);
        update.DownloadButton = ButtonNode(update.BgImage.transform, "DownloadButton", "Update");
        return update;
    }

    /// <summary>Settings and pause; the volume button is wired here, as the scene wired it.</summary>
    private static SettingsUI Settings(Transform root)
    {
        SettingsUI settings = Ui<SettingsUI>(root, "SettingsUI");
        settings.SettingsParentTransform = UiNode(settings.transform, "SettingsPanel", false);
        Transform panel = settings.SettingsParentTransform;
        settings.PlayerNameText = Label(panel, "PlayerNameText");
        settings.ChangeNameButton = ButtonNode(panel, "ChangeNameButton", "Change name");
        settings.FacebookSignInButton = ButtonNode(panel, "FacebookSignInButton", "Sign in with Facebook");
        settings.FacebookSignOutButton = ButtonNode(panel, "FacebookSignOutButton", "Sign out of Facebook");
        settings.RestoreTransactionsIOSButton = ButtonNode(panel, "RestoreTransactionsIOSButton", "Restore purchases");

        settings.VolumeButton = ButtonNode(panel, "SettingsVolumeButton", "Sound");
        // The lambda reads ApplicationManager.Instance on each click, not at build time, so the
        // manager only has to exist by the first click.
        settings.VolumeButton.onClick.AddListener(() => ApplicationManager.Instance.ToggleVolumeState());
        // Both images are children of the volume button: the on image starts shown and the off
        // image starts hidden.
        settings.VolumeOnImage = Panel(settings.VolumeButton.transform, "VolumeOnImage");
        Label(settings.VolumeOnImage.transform, "VolumeOnText", "on");
        settings.VolumeOffImage = Panel(settings.VolumeButton.transform, "VolumeOffImage", false);
        Label(settings.VolumeOffImage.transform, "VolumeOffText", "off");

        // The three sensitivity toggles share one group, made with true. Each toggle has its own
        // slider, ranged by its pair of constants, and a label for the value.
        ToggleGroup controls = Group(panel, "ControlsToggleGroup", true);
        settings.ArrowDirectionSensitivityToggle = ToggleNode(controls.transform, "ArrowDirectionSensitivityToggle", "Arrows", controls);
        settings.ArrowDirectionSensitivitySlider = SliderNode(controls.transform, "ArrowDirectionSensitivitySlider", DirtTrackinConstants.ARROW_KEYS_SENSITIVITY_MIN_VALUE, DirtTrackinConstants.ARROW_KEYS_SENSITIVITY_MAX_VALUE, false);
        settings.ArrowDirectionSensitivitySliderText = Label(controls.transform, "ArrowDirectionSensitivitySliderText");
        settings.TiltDirectionSensitivityToggle = ToggleNode(controls.transform, "TiltDirectionSensitivityToggle", "Tilt", controls);
        settings.TiltDirectionSensitivitySlider = SliderNode(controls.transform, "TiltDirectionSensitivitySlider", DirtTrackinConstants.TILT_SENSITIVITY_MIN_VALUE, DirtTrackinConstants.TILT_SENSITIVITY_MAX_VALUE, false);
        settings.TiltDirectionSensitivitySliderText = Label(controls.transform, "TiltDirectionSensitivitySliderText");
        settings.SteeringDirectionSensitivityToggle = ToggleNode(controls.transform, "SteeringDirectionSensitivityToggle", "Steering wheel", controls);
        settings.SteeringDirectionSensitivitySlider = SliderNode(controls.transform, "SteeringDirectionSensitivitySlider", DirtTrackinConstants.STEERING_SENSITIVITY_MIN_VALUE, DirtTrackinConstants.STEERING_SENSITIVITY_MAX_VALUE, false);
        settings.SteeringDirectionSensitivitySliderText = Label(controls.transform, "SteeringDirectionSensitivitySliderText");

        settings.DTLogoButton = ButtonNode(panel, "DTLogoButton", "Game website");
        settings.TORBENIALogoButton = ButtonNode(panel, "TORBENIALogoButton", "Studio website");
        settings.CloseButton = ButtonNode(panel, "SettingsCloseButton", "Close");
        return settings;
    }

    private static EnterNameUI EnterName(Transform root)
    {
        EnterNameUI enterName = Ui<EnterNameUI>(root, "EnterNameUI");
        enterName.BgGameObject = Panel(enterName.transform, "EnterNameBg", false).gameObject;
        Transform bg = enterName.BgGameObject.transform;
        // The name field gets an empty placeholder.
        enterName.NameInputField = InputNode(bg, "NameInputField", "");
        enterName.SetNameButton = ButtonNode(bg, "SetNameButton", "Set name");
        enterName.SetNameTextButton = ButtonNode(bg, "SetNameTextButton", "OK");
        enterName.CloseUIButton = ButtonNode(bg, "CloseUIButton", "Close");
        return enterName;
    }

    /// <summary>The news popup; NewsUI shows it on the first start of a device.</summary>
    private static void News(Transform root)
    {
        NewsUI news = Ui<NewsUI>(root, "NewsUI");
        // The news background starts hidden and holds the close button.
        news.BlockingBgGo = Panel(news.transform, "NewsBg", false).gameObject;
        news.CloseButton = ButtonNode(news.BlockingBgGo.transform, "NewsCloseButton", "Close");
    }
}
