// Stand-in for the game's Unity scene: builds in code the objects that the scripts find by name
// or get in their inspector fields, with placeholders in place of art. No scene file is read.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    static Transform canvas;
    static GameManager gm;

    /// <summary>Builds every object; call it inside Engine.LoadScene.</summary>
    public static void Build()
    {
        gm = new GameObject("GameManager", typeof(GameManager), typeof(AudioSource)).GetComponent<GameManager>();
        gm.audioClip = Clips("click", "back");

        // Cameras and the 3D buttons in front of them
        var menuCamera = Obj("MenuCamera", null, typeof(Camera));
        menuCamera.transform.position = new Vector3(1035.42f, 12.138f, 813.757f);
        menuCamera.transform.rotation = Quaternion.Euler(0, -90, 0);
        var buttonsMenu = Obj("ButtonsMenu", menuCamera.transform);
        buttonsMenu.transform.localRotation = Quaternion.Euler(0, 90, 0);
        Button3d("ButtonSelectCar", -6, buttonsMenu.transform, new Vector3(-9.97f, -4f, -2f), null);
        Button3d("ButtonConfig", -4, buttonsMenu.transform, new Vector3(-9.97f, -4f, 2f), null);

        var car = Obj("car_mds", null, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(PlayerCar));
        car.GetComponent<BoxCollider>().center = new Vector3(0, 0.75f, 0);
        Obj("ExhaustNitroPlayer", car.transform, typeof(ParticleSystem)).transform.localPosition = new Vector3(0, 0.5f, -1.5f);
        Obj("ExhaustHumoPlayer", car.transform, typeof(ParticleSystem), typeof(SmokeTrigger)).transform.localPosition = new Vector3(0, 0.5f, -1.5f);
        var playerCar = car.GetComponent<PlayerCar>();
        playerCar.audioClip = Clips("checkpoint", "horn", "siren", "crash", "engine", "coin", "smoke", "nitro");

        var carCamera = Obj("CarCamera", null, typeof(Camera), typeof(CameraFollow)).GetComponent<Camera>();
        var follow = carCamera.GetComponent<CameraFollow>();
        follow.target = car.transform;
        follow.distanciaArriba = 12f;
        follow.distanciaAtras = 10f;
        var buttonsWin = Obj("ButtonsWinGame", carCamera.transform);
        Button3d("ButtonNextLevel", -2, buttonsWin.transform, new Vector3(1.5f, -1f, 4f), carCamera);
        Button3d("ButtonMenu", 0, buttonsWin.transform, new Vector3(-1.5f, -1f, 4f), carCamera);
        var buttonsEnd = Obj("ButtonsEndGame", carCamera.transform);
        Button3d("ButtonRetry", -1, buttonsEnd.transform, new Vector3(1.5f, -1f, 4f), carCamera);
        Button3d("ButtonMenu", 0, buttonsEnd.transform, new Vector3(-1.5f, -1f, 4f), carCamera);

        var selectCarCamera = Obj("SelectCarCamera", null, typeof(Camera), typeof(CameraLookat)).GetComponent<Camera>();
        selectCarCamera.transform.position = new Vector3(0, 51, -6);
        var carMenu3d = Obj("CarMenu3d", Obj("CarStage", null).transform);
        carMenu3d.transform.parent.position = new Vector3(0, 50, 0);
        selectCarCamera.GetComponent<CameraLookat>().target = carMenu3d.transform.parent;

        // The canvas: positions are screen pixels
        canvas = Obj("Canvas", null, typeof(Canvas)).transform;
        var inGame = Ui("ControlsInGame", canvas, 0, 0, 1280, 720);
        var indicators = Ui("Indicators", inGame, 1160, 620, 240, 80);
        Ui("ButtonNitro", indicators, 1100, 620, 80, 80, typeof(Button), typeof(Image));
        Ui("TextNitro", indicators, 1100, 580, 80, 30, typeof(Text));
        Ui("ButtonSmoke", indicators, 1200, 620, 80, 80, typeof(Button), typeof(Image));
        Ui("TextSmoke", indicators, 1200, 580, 80, 30, typeof(Text));
        Ui("TextTimer", inGame, 640, 400, 200, 100, typeof(Text));
        var oil = Ui("OilBar", inGame, 140, 690, 224.6f, 20, typeof(Image));
        var joystick = Ui("BackgroundImage", inGame, 150, 150, 200, 200, typeof(Image), typeof(VirtualJoystick));
        Ui("Knob", joystick, 150, 150, 80, 80, typeof(Image));
        var miniMap = Ui("MiniMap", inGame, 1160, 120, 200, 200, typeof(Image));
        var playerMarker = Ui("PlayerMarker", miniMap, 1160, 120, 8, 8, typeof(Image));
        playerCar.joystick = joystick.GetComponent<VirtualJoystick>();

        var endGame = Ui("ControlsEndGame", canvas, 0, 0, 1280, 720);
        Ui("TextFailCause", endGame, 640, 500, 600, 60, typeof(Text));
        var winGame = Ui("ControlsWinGame", canvas, 0, 0, 1280, 720);
        Ui("TextCollectedCoins", winGame, 640, 500, 600, 60, typeof(Text));

        var menu = Ui("ControlsMenu", canvas, 0, 0, 1280, 720);
        var coinText = Ui("TextCoins", menu, 1200, 680, 100, 40, typeof(Text));

        var config = Ui("ControlsConfig", canvas, 0, 0, 1280, 720);
        var musicOn = UiButton("ButtonMusicOn", config, "EnableMusic");
        var musicOff = UiButton("ButtonMusicOff", config, "DisableMusic");
        var soundsOn = UiButton("ButtonSoundsOn", config, "EnableSounds");
        var soundsOff = UiButton("ButtonSoundsOff", config, "DisableSounds");
        var modeJoystick = UiButton("ButtonJoystick", config, "ModoJoystick");
        var modeSwipe = UiButton("ButtonSwipe", config, "ModoSwipe");
        var left = UiButton("ButtonLeft", config, "SetLeft");
        var right = UiButton("ButtonRight", config, "SetRight");
        UiButton("ButtonClear", config, "OpenClearPopup");
        var clearPopup = Ui("ClearPopup", config, 640, 360, 400, 200);
        UiButton("ButtonClearYes", clearPopup, "ClearProgress");
        UiButton("ButtonClearNo", clearPopup, "CloseClearPopup");
        Button3d("ButtonBack", -5, config, new Vector3(1025.45f, 8.138f, 808.757f), null);

        var selectCar = Ui("ControlsSelectCar", canvas, 0, 0, 1280, 720);
        UiButton("ButtonNextCar", selectCar, "NextCar");
        UiButton("ButtonPrevCar", selectCar, "PrevCar");
        var buy = UiButton("ButtonBuy", selectCar, "BuyCurrentCar");
        var carPrice = Ui("TextCarPrice", selectCar, 640, 100, 200, 40, typeof(Text));
        var coinIcon = Ui("CoinIcon", selectCar, 560, 100, 40, 40, typeof(Image));
        var coinText2 = Ui("TextCoins2", selectCar, 1200, 680, 100, 40, typeof(Text));
        var cantBuy = Ui("PanelCantBuy", selectCar, 640, 360, 400, 200, typeof(Text));
        cantBuy.GetComponent<Text>().text = "Not enough coins";
        UiButton("ButtonCloseCantBuy", cantBuy, "ClosePanelCantBuy");
        Button3d("ButtonBack", -5, selectCar, new Vector3(-3, 49, 0), selectCarCamera);

        var first = Ui("SelectModeFirst", canvas, 640, 360, 600, 300);
        UiButton("ButtonJoystickFirst", first, "ModoJoystickFirst");
        UiButton("ButtonSwipeFirst", first, "ModoSwipeFirst");
        first.gameObject.SetActive(false);

        var music = Obj("MusicManager", null, typeof(AudioSource), typeof(MusicManager));
        music.GetComponent<AudioSource>().clip = new AudioClip { name = "music" };

        // The inspector fields of GameManager
        gm.canvas = canvas.GetComponent<Canvas>();
        var fade = Ui("CanvasFade", null, 640, 360, 1280, 720, typeof(CanvasGroup));
        fade.GetComponent<CanvasGroup>().alpha = 0;
        gm.canvasFadePrefab = Engine.Prefab(fade);
        gm.GameObjectCityParent = Obj("City", null).transform;
        gm.Terrain = Obj("Terrain", null).transform;
        gm.DayLight = Obj("DayLight", null);
        gm.MusicManager = music;
        gm.panelMiniMap = miniMap;
        gm.playerMiniMap = playerMarker;
        gm.policiaMiniMap = Engine.Prefab(Ui("PoliceMarker", null, 0, 0, 8, 8, typeof(Image)));
        gm.checkPointMiniMap = Engine.Prefab(Ui("CheckPointMarker", null, 0, 0, 8, 8, typeof(Image)));
        gm.OilRect = oil.GetComponent<RectTransform>();
        gm.OilImage = oil.GetComponent<Image>();
        gm.ControlsInGame = inGame.gameObject;
        gm.ControlsEndGame = endGame.gameObject;
        gm.ButtonsEndGame = buttonsEnd;
        gm.ControlsWinGame = winGame.gameObject;
        gm.ButtonsWinGame = buttonsWin;
        gm.ControlsMenu = menu.gameObject;
        gm.ControlsConfig = config.gameObject;
        gm.ButtonsMenu = buttonsMenu;
        gm.ControlsSelectCar = selectCar.gameObject;
        gm.MenuCamera = menuCamera.GetComponent<Camera>();
        gm.CarCamera = carCamera;
        gm.SelectCarCamera = selectCarCamera;
        gm.LevelParent = buttonsMenu.transform;
        gm.ButtonsMat = new Material[11];
        // Indexes 0 to 8 get the materials nivel1 to nivel9; indexes 9 and 10 both get a level-10
        // material.
        for (int i = 0; i < 9; i++) gm.ButtonsMat[i] = new Material("nivel" + (i + 1));
        gm.ButtonsMat[9] = new Material("nivel10_bloqueado");
        gm.ButtonsMat[10] = new Material("nivel10");
        gm.Joystick = modeJoystick.GetComponent<Image>();
        gm.Swipe = modeSwipe.GetComponent<Image>();
        gm.MusicON = musicOn.GetComponent<Image>();
        gm.MusicOFF = musicOff.GetComponent<Image>();
        gm.SoundsON = soundsOn.GetComponent<Image>();
        gm.SoundsOFF = soundsOff.GetComponent<Image>();
        gm.OrientLeft = left.GetComponent<Image>();
        gm.OrientRight = right.GetComponent<Image>();
        gm.JoyRect = joystick.GetComponent<RectTransform>();
        gm.IndicatorsRect = indicators.GetComponent<RectTransform>();
        gm.CarMenu3d = carMenu3d.transform;
        gm.CarPrice = carPrice.GetComponent<Text>();
        gm.ButtonBuy = buy.gameObject;
        gm.CoinText = coinText.GetComponent<Text>();
        gm.CoinText2 = coinText2.GetComponent<Text>();
        gm.CoinIcon = coinIcon.gameObject;
        gm.PanelCantBuy = cantBuy.gameObject;
        gm.ClearPopup = clearPopup.gameObject;
        gm.SelectModeFirst = first.gameObject;
        gm.CarMarker = Obj("CarMarker", null);
        gm.CarsUnlocked = new List<int>();
        gm.Cars = new[] { Asset("car_red"), Asset("car_blue"), Asset("car_yellow") };
        // Prices, cars and collider sizes are matched by index: the second car, car_blue, costs 20
        // and gets the 1.3 by 1.5 by 2.8 box.
        gm.CarPrices = new[] { 0, 20, 50 };
        gm.CarsColliders = new[] { new Vector3(1.2f, 1.5f, 2.4f), new Vector3(1.3f, 1.5f, 2.8f), new Vector3(1.4f, 1.8f, 3.2f) };
        gm.playerCar = car.transform;
        gm.Tags = new[] { "#", "HH" };
        gm.Buildings = new[] { "HH" };
        gm.Builds = new[] { Asset("edificio").transform, Asset("edificio_grande").transform };

        // Prefabs. Street boxes lie at y 13 to 17 once turned and stretched, where the rays cast
        // upward from 10 units above a car find them.
        gm.simpleRoad = Street("road_simple");
        gm.crossRoad = Street("road_cross");
        gm.intersectionRoad = Street("road_t");
        gm.cornerRoad = Street("road_corner");
        gm.railRoad01 = Asset("rail").transform;
        gm.railRoad02 = Asset("rail_cross").transform;
        gm.trenPrefab01 = Mover("tren01", new Vector3(1.5f, 2f, 8f), null);
        gm.trenPrefab02 = Mover("tren02", new Vector3(1.5f, 2f, 8f), null);
        gm.policeCar = Mover("police_mds", new Vector3(1.2f, 1.5f, 2.4f), typeof(PoliceCar));
        gm.colectivo = Mover("colectivo", new Vector3(1.5f, 2f, 4f), typeof(Colectivo));
        gm.checkPointBallon = Pickup("flag_mark", typeof(FlagBalloon), "animation_balloon_disapear", "StartBallonDisappear", "EndBallonDisappear").transform;
        gm.surtidor = Pickup("surtidor", typeof(FuelRefill), "animation_fuel_disappear", "StartFuelDisappear", "EndFuelDisappear").transform;
        gm.nitro = Pickup("nitro", typeof(NitroRefill), "animacion_nitro_disappear", null, "EndNitroDisappear").transform;
        gm.Coin = Pickup("coin", typeof(Coin), "animacion_coin_disappear", null, "EndCoinDisappear");
        gm.streetLight = Asset("farola").transform;
        // The level button prefab is made with level 1, and the material Button3d gave it, named
        // LevelButton, is then replaced by one named bloqueado.
        gm.LevelButton = Engine.Prefab(Button3d("LevelButton", 1, null, Vector3.zero, null)).gameObject;
        gm.LevelButton.GetComponent<MeshRenderer>().material = new Material("bloqueado");
    }

    static GameObject Obj(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Asset(string name) => Engine.Prefab(new GameObject(name, typeof(MeshRenderer)));

    static RectTransform Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
    {
        var all = new List<Type> { typeof(RectTransform) };
        all.AddRange(types);
        var rt = (RectTransform)Obj(name, parent, all.ToArray()).transform;
        rt.position = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static int buttonsMade;

    /// <summary>A UI button with an image whose click sends GameManager the message, as set in the inspector.</summary>
    static RectTransform UiButton(string name, Transform parent, string message)
    {
        // Every button sits at y 300 and x steps by 110 for ten buttons, then starts over: the
        // eleventh made goes back to x 100 on top of the first. Tap finds UI buttons by name and
        // invokes their click directly, so the overlap does not affect it.
        var rt = Ui(name, parent, 100 + (buttonsMade++ % 10) * 110, 300, 100, 60, typeof(Button), typeof(Image));
        rt.GetComponent<Button>().onClick.AddListener(() => gm.SendMessage(message));
        return rt;
    }

    static AudioClip[] Clips(params string[] names) =>
        Array.ConvertAll(names, n => new AudioClip { name = n, length = 0.5f });

    static Transform Button3d(string name, int level, Transform parent, Vector3 pos, Camera camera)
    {
        var go = Obj(name, parent, typeof(BoxCollider), typeof(MeshRenderer), typeof(Animator), typeof(LevelButton));
        // Under a canvas element pos is a world position, so ButtonBack under ControlsConfig lands
        // at 1025.45, 8.138, 808.757 near the menu camera; under any other parent, or none, it is
        // local to that parent.
        if (parent == null || parent.GetComponent<RectTransform>() == null) go.transform.localPosition = pos;
        else go.transform.position = pos;
        go.GetComponent<BoxCollider>().size = new Vector3(0.2f, 1.5f, 1.5f);
        go.GetComponent<MeshRenderer>().material = new Material(name);
        go.GetComponent<Animator>().clips = new List<AnimationClip> {
            Clip("ButtonExitAnimation", 0.5f, "EndButtonRotation"),
            Clip("animation_button_start", 0.5f, "EndButtonStartAnimation") };
        var button = go.GetComponent<LevelButton>();
        button.level = level;
        button.menuCamera = camera;
        return go.transform;
    }

    static AnimationClip Clip(string name, float length, string endEvent, string startEvent = null)
    {
        var events = new List<AnimationEvent>();
        if (startEvent != null) events.Add(new AnimationEvent { functionName = startEvent, time = 0 });
        events.Add(new AnimationEvent { functionName = endEvent, time = length });
        return new AnimationClip { name = name, length = length, events = events.ToArray() };
    }

    static Transform Street(string name)
    {
        var go = Asset(name);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0, 10);
        box.size = new Vector3(3.815f, 3.815f, 2.667f);
        return go.transform;
    }

    static Transform Mover(string name, Vector3 size, Type script)
    {
        var go = Asset(name);
        go.AddComponent<Rigidbody>();
        var box = go.AddComponent<BoxCollider>();
        // The box's centre is lifted by half its height, so its bottom rests at the object's
        // origin: a train box 2 units high spans y 0 to 2.
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        if (script != null) go.AddComponent(script);
        return go.transform;
    }

    /// <summary>A trigger whose child 0 plays the disappear clip and holds the script that its events call.</summary>
    static GameObject Pickup(string name, Type script, string clip, string startEvent, string endEvent)
    {
        var go = Asset(name);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1.5f, 1.5f, 1.5f);
        // The script sits on the child beside the Animator because the stub animator sends its
        // events only to its own object; a null start event leaves the clip with just the end
        // event at 0.5 s, as for nitro and coin.
        var child = Obj(name + "_anim", go.transform, typeof(Animator), script);
        child.GetComponent<Animator>().clips = new List<AnimationClip> { Clip(clip, 0.5f, endEvent, startEvent) };
        return go;
    }
}
