// The host's part of the start: builds the game's main scene with the Unity stand-in, as the
// scene and asset files would hold it (objects, templates, worlds, deals, sounds), then wakes it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Stack templates go on this layer, and ObjectSelector's poleMask is built from it as 1
    /// &lt;&lt; 8 = 256, so the two change together.
    /// </summary>
    public const int PoleLayer = 8;

    static GameObject Add(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // A null parent is skipped by Unity's object-to-bool test, leaving the object at the root;
        // SetParent with false keeps local values.
        if (parent) go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Add(name, parent).AddComponent<T>();
    }

    static Image AddImage(string name, Transform parent, Color color)
    {
        Image image = Add<Image>(name, parent);
        image.color = color;
        return image;
    }

    static AudioObject Sound(string name)
    {
        var sound = ScriptableObject.CreateInstance<AudioObject>();
        sound.name = name;
        // The clip holds 22050 mono samples at 44100 Hz, half a second, so every sound asset has a
        // clip to play.
        sound.audioClips = new[] { AudioClip.Create(name, 22050, 1, 44100, false) };
        return sound;
    }

    static T Deal<T>(string id, int maxBlockNumber, int normalStacks, int seed) where T : DealObject, new()
    {
        var deal = ScriptableObject.CreateInstance<T>();
        // Name, display name and id share one string, and the id names the deal's saved wins file.
        deal.name = deal.dealName = deal.id = id;
        deal.maxBlockNumber = maxBlockNumber;
        deal.normalStackCount = normalStacks;
        deal.seed = seed;
        return deal;
    }

    /// <summary>
    /// Colours pair up in order with Circle, Square and Triangle, so at most three may be given; a
    /// fourth would index past the types array. Each colour yields one block type, and LevelHandler
    /// builds one win stack per type.
    /// </summary>
    static GameWorldSettings Settings(Color background, params Color[] blockColors)
    {
        var settings = new GameWorldSettings { backgroundColor = background, levelSelectSettings = new LevelSelectSettings { c3 = new Color(1, 1, 1, 0.3f) } };
        string[] types = { "Circle", "Square", "Triangle" };
        for (int i = 0; i < blockColors.Length; i++) settings.blockSettings.Add(new BlockSettings { blockType = types[i], c1 = blockColors[i] });
        return settings;
    }

    /// <summary>
    /// Every stack template sits on PoleLayer with a box collider, and T must be the stack kind
    /// that LevelHandler.CreateStack later fetches with GetComponent.
    /// </summary>
    static GameObject StackTemplate<T>(string name, Vector3 colliderCenter, Vector3 colliderSize) where T : BaseStack, new()
    {
        GameObject template = Host.Template(name);
        template.layer = PoleLayer;
        template.AddComponent<T>();
        BoxCollider box = template.AddComponent<BoxCollider>();
        box.center = colliderCenter;
        box.size = colliderSize;
        return template;
    }

    /// <summary>Builds and wakes the scene; robotStyle is InActive, Solver or Helper.</summary>
    public static void Load(string robotStyle)
    {
        // The name is parsed only when Host.Load runs the builder; Enum.Parse, case-sensitive
        // here, throws for any name that is not a RobotStyle member.
        Host.Load(() => Build((RobotPlayer.RobotStyle)Enum.Parse(typeof(RobotPlayer.RobotStyle), robotStyle)));
    }

    static void Build(RobotPlayer.RobotStyle robotStyle)
    {
        // The camera sits 100 units back along z, facing the scene at z 0.
        Add<Camera>("Main Camera").transform.localPosition = new Vector3(0, 0, -100);
        Transform canvas = Add("Canvas").transform;
        ScaleWorldByCanvas worldRoot = Add<ScaleWorldByCanvas>("WorldRoot");
        worldRoot.CanvasObject = canvas;

        // Worlds and deals; the robot's Solver tests the first world's deals.
        string[] worldNames = { "Meadow", "Desert", "Ocean" };
        var worlds = new List<World>();
        for (int w = 0; w < worldNames.Length; w++)
        {
            World world = ScriptableObject.CreateInstance<World>();
            world.name = world.worldName = worldNames[w];
            world.completedDealsToUnlockNext = 2;
            // Tutorial seeds are 11 times the world number, so Meadow 11, Desert 22 and Ocean 33;
            // each tutorial has numbers 1 to 3 on two normal stacks.
            world.tutorialObject = Deal<DealTutorialObject>("w" + (w + 1) + "-tutorial", 3, 2, 11 * (w + 1));
            // Deal d of world w has numbers up to 3+d and seed 100*(w+1)+d: Meadow's deals reach
            // 3, 4 and 5 with seeds 100, 101 and 102, and Ocean's last has seed 302, all on three
            // normal stacks.
            for (int d = 0; d < 3; d++) world.dealList.Add(Deal<DealObject>("w" + (w + 1) + "-deal" + (d + 1), 3 + d, 3, 100 * (w + 1) + d));
            worlds.Add(world);
        }
        // Added before GameHandler, whose Awake reads DealHandler.Instance.worldList[0], so
        // DealHandler must wake first and hold a world.
        Add<DealHandler>("DealHandler").worldList = worlds;

        GameHandler game = Add<GameHandler>("GameHandler");
        // Entries go in world order, since GetGameWorldSettings looks up a world's entry by its
        // index in DealHandler's list.
        game.gameWorldSettings.Add(Settings(new Color(0.55f, 0.75f, 0.45f), new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.9f), new Color(0.95f, 0.85f, 0.3f)));
        game.gameWorldSettings.Add(Settings(new Color(0.9f, 0.75f, 0.5f), new Color(0.6f, 0.3f, 0.7f), new Color(0.2f, 0.7f, 0.6f), new Color(0.95f, 0.5f, 0.2f)));
        game.gameWorldSettings.Add(Settings(new Color(0.3f, 0.55f, 0.8f), new Color(1f, 0.45f, 0.6f), new Color(0.3f, 0.85f, 0.4f), new Color(0.95f, 0.95f, 0.95f)));

        // Level templates: a block and its number, and the three kinds of stack.
        GameObject blockTemplate = Host.Template("Block");
        BlockObject block = blockTemplate.AddComponent<BlockObject>();
        block.blockRenderer = blockTemplate.AddComponent<MeshRenderer>();
        block.numberText = Add<Text>("Number", blockTemplate.transform);
        LevelHandler level = Add<LevelHandler>("LevelHandler");
        level.blockTemplate = blockTemplate;
        // The normal stack's box reaches from 100 above its origin to 800 below it (centre -350,
        // height 900), covering the blocks NormalStack lays downward; win and deal stacks need
        // only a 180 square.
        level.normalStackTemplate = StackTemplate<NormalStack>("NormalStack", new Vector3(0, -350, 0), new Vector3(180, 900, 10));
        level.winStackTemplate = StackTemplate<WinStack>("WinStack", Vector3.zero, new Vector3(180, 180, 10));
        level.dealStackTemplate = StackTemplate<DealStack>("DealStack", Vector3.zero, new Vector3(180, 180, 10));
        level.levelTransform = Add("Level", worldRoot.transform).transform;

        Add<ScreenManager>("ScreenManager");
        Add<HintHandler>("HintHandler");
        ObjectSelector selector = Add<ObjectSelector>("ObjectSelector");
        selector.poleMask = 1 << PoleLayer;
        // The debug clip holds 4410 samples at 44100 Hz, a tenth of a second.
        Add<AudioManager>("AudioManager").debugAudioClip = AudioClip.Create("debug", 4410, 1, 44100, false);

        // The world selection screen and its templates.
        GameObject groundPlane = Add("GroundPlane", worldRoot.transform);
        // The ground plane starts in the first world's background colour.
        groundPlane.AddComponent<MeshRenderer>().material.color = game.gameWorldSettings[0].backgroundColor;
        SetSortingLayer sorting = groundPlane.AddComponent<SetSortingLayer>();
        sorting.MySortingLayer = "Background";
        sorting.MySortingOrderInLayer = -10;

        UIWorldSelector screen = Add<UIWorldSelector>("WorldSelector", canvas);
        screen.groundPlane = groundPlane;
        screen.bgImage = AddImage("Background", screen.transform, Color.white);
        screen.worldPanelTransform = Add("WorldPanels", screen.transform).GetComponent<RectTransform>();
        screen.pageNavTransform = AddImage("PageNav", screen.transform, Color.clear).GetComponent<RectTransform>();
        screen.pageNavTransform.anchoredPosition = new Vector2(0, -850);
        screen.navigatorSprite = new Sprite { name = "dot" };
        screen.devTestUserPanel = Add("DevTestUserPanel", screen.transform).transform;
        screen.unlockAllButton = Add("UnlockAllButton", screen.transform).transform;
        // The dev panel and unlock button start hidden, and DevButton toggles the screen's dev
        // info.
        screen.devTestUserPanel.gameObject.SetActive(false);
        screen.unlockAllButton.gameObject.SetActive(false);
        Add<Button>("DevButton", screen.transform).onClick.AddListener(screen.ToggleDevInfo);
        screen.swipeStartAudioObject = Sound("SwipeStart");
        screen.swipeDoneAudioObject = Sound("SwipeDone");
        screen.worldUnlockAudioObject = Sound("WorldUnlock");
        // One swipe-done sound per world, in the order of worldNames.
        screen.swipeDoneAudioObjects = new[] { Sound("SwipeDoneMeadow"), Sound("SwipeDoneDesert"), Sound("SwipeDoneOcean") };

        GameObject dealButton = Host.Template("DealButton");
        UIDealInfoPanel dealPanel = dealButton.AddComponent<UIDealInfoPanel>();
        dealPanel.button = dealButton.AddComponent<Button>();
        dealPanel.bgImage = dealButton.AddComponent<Image>();
        dealPanel.progressImage = AddImage("Progress", dealButton.transform, new Color(1, 1, 1, 0.5f));
        dealPanel.highLightImage = AddImage("HighLight", dealButton.transform, Color.clear);
        dealPanel.dealText = Add<Text>("Label", dealButton.transform);
        dealPanel.devText = Add<Text>("DevText", dealButton.transform);

        GameObject worldPanel = Host.Template("WorldPanel");
        // The panel is 1080 by 1920, and 1080 is also ScreenManager's reference width.
        worldPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        UIWorldPanelHandler panel = worldPanel.AddComponent<UIWorldPanelHandler>();
        panel.bgImage = worldPanel.AddComponent<Image>();
        panel.worldNameText = Add<Text>("WorldName", worldPanel.transform);
        panel.levelGridTransform = Add("LevelGrid", worldPanel.transform).transform;
        // The deal button template serves as each world panel's level button, so every level
        // button carries a UIDealInfoPanel.
        panel.levelButtonTemplate = dealButton;
        panel.progressRect = Add("ProgressBar", worldPanel.transform).GetComponent<RectTransform>();
        panel.progressBg = AddImage("ProgressBg", panel.progressRect, Color.white);
        panel.progressFill = AddImage("ProgressFill", panel.progressRect, Color.white);
        panel.progressHiLight = AddImage("ProgressHiLight", panel.progressRect, Color.clear);
        panel.worldLockedImage = AddImage("Locked", worldPanel.transform, new Color(0, 0, 0, 0.6f));
        panel.blinkAudioObject = Sound("Blink");
        panel.buildAudioObject = Sound("Build");
        panel.progressUpdate = Sound("ProgressUpdate");
        panel.progressComplete = Sound("ProgressComplete");
        screen.worldPanelTemplate = worldPanel;

        // The robot after the screen, so that the screen has started when the Solver plays.
        RobotPlayer robot = Add<RobotPlayer>("RobotPlayer");
        robot.robotStyle = robotStyle;
        robot.solverSettings = new RobotSolverSettings();
        // Only the Solver gets test deals: Meadow's three deals, without its tutorial.
        if (robotStyle == RobotPlayer.RobotStyle.Solver) robot.solverSettings.testDeals.AddRange(worlds[0].dealList);
        // LevelHandler.InitLevel asks this robot for its first move, so it must be set before any
        // deal starts.
        game.robotPlayer = robot;

        GameObject confetti = Add("Confetti", worldRoot.transform);
        confetti.AddComponent<ParticleSystem>();
        // GameHandler.LevelWon emits confettiAmount particles through this controller.
        game.particleController = confetti.AddComponent<ParticleController>();
    }
}
