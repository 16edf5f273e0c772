/*
 * Plays the game end to end through SceneTest. Each test loads the scene with Start or
 * MainScene.Load, drives it with input lines that Host.Command runs, and then checks the
 * singletons (UIWorldSelector, GameHandler, DealHandler, LevelHandler) and the files in dataPath.
 * The tests cover world selection by keys and swipes, unlocking worlds by won deals, leaving a
 * level with Escape, the dev button, dragging and double-tapping blocks, the Solver and Helper
 * robot styles, audio, confetti colours and the scaled world root. SceneTest gives each test its
 * own empty data folder, so saved stats come only from what the test itself plays or writes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void ArrowKeysAndSwipesMoveBetweenUnlockedWorldsAndUUnlocksTheNext()
    {
        Start();
        UIWorldSelector screen = UIWorldSelector.Instance;

        // With a fresh data folder the right arrow does not leave the first world, so the index
        // stays 0.
        Input("key RightArrow", "wait 1");
        Assert.Equal(0, screen.currentWorldpanelIndex);

        // U unlocks the next world, and the five seconds of waiting let the selector slide there.
        // The index becomes 1, world 1 becomes GameHandler's current world, the background takes
        // that panel's colour, and the strip sits at x -1080.
        Input("key U", "wait 5");
        Assert.Equal(1, screen.currentWorldpanelIndex);
        Assert.False(screen.worldPanels[1].isLocked);
        Assert.Same(DealHandler.Instance.worldList[1], GameHandler.Instance.currentWorld);
        Assert.Equal(screen.worldPanels[1].bgImage.color, screen.bgImage.color);
        Assert.Equal(-1080f, screen.worldPanelTransform.anchoredPosition.x, 1);
        // The stub's child search lists an object's own components before its children's, so
        // Skip(1) drops the first Image found. The rest are the page dots: world 0's dot is dimmed
        // to alpha 0.2 and the current world's dot is white.
        Image[] dots = screen.pageNavTransform.GetComponentsInChildren<Image>().Skip(1).ToArray();
        Assert.Equal(new[] { new Color(0, 0, 0, 0.2f), Color.white }, dots.Select(d => d.color));

        // A press at x 300, a small move and a drag to x 800 before release is a swipe to the
        // right. It returns to world 0, with the strip back at x 0.
        Input("move 300 900", "down", "move 310 900", "move 800 900", "up", "wait 1");
        Assert.Equal(0, screen.currentWorldpanelIndex);
        Assert.Equal(0f, screen.worldPanelTransform.anchoredPosition.x, 1);
        Assert.Equal(Color.white, dots[0].color);

        // There is nothing to unlock after the last world.
        Input("key RightArrow", "wait 1", "key U", "wait 5", "key U", "wait 1");
        // The right arrow goes to world 1, and U unlocks world 2 and slides there. The second U
        // finds no further world, so the index stays at 2.
        Assert.Equal(2, screen.currentWorldpanelIndex);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void WinningTheTutorialRevealsTheDealsAndWonDealsFillTheBarAndUnlockTheNextWorld()
    {
        Start();
        UIWorldSelector screen = UIWorldSelector.Instance;
        UIWorldPanelHandler panel = screen.worldPanels[0];

        // The first cloned deal button is the tutorial (see the dev text test). Clicking it starts
        // the level and hides the selector.
        Input("click DealButton(Clone)");
        Assert.Equal(GameHandler.GameState.InGame, GameHandler.Instance.gameState);
        Assert.False(screen.gameObject.activeSelf);
        // WinLevel puts every block on its win stack, and the two seconds of waiting let the game
        // return to the selector. After the tutorial is won, the panel lists the world's three
        // deals.
        WinLevel();
        Input("wait 2");
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal(new[] { "w1-deal1", "w1-deal2", "w1-deal3" }, panel.dealInfoPanels.Select(p => p.thisDeal.id));

        // The trailing 0 picks the first matching button. Winning that deal fills its own bar to 1
        // and the world bar to 0.5, but world 1 stays locked.
        Input("click DealButton(Clone) 0");
        WinLevel();
        Input("wait 2");
        Assert.Equal(1f, panel.dealInfoPanels[0].progressImage.fillAmount);
        Assert.Equal(0.5f, panel.progressFill.fillAmount, 2);
        Assert.True(screen.worldPanels[1].isLocked);

        // A second won deal unlocks world 1. After three seconds the selector has moved to it and
        // takes input again.
        Input("click DealButton(Clone) 1");
        WinLevel();
        Input("wait 3");
        Assert.False(screen.worldPanels[1].isLocked);
        Assert.Equal(1, screen.currentWorldpanelIndex);
        Assert.True(screen.inputEnabled);

        // The stats survive a restart of the game.
        Host.Clear();
        // Host.Clear drops the scene but not the files in dataPath. The restarted game therefore
        // reads the saved stats back: three deals are listed and two worlds are unlocked.
        Start();
        Assert.Equal(3, UIWorldSelector.Instance.worldPanels[0].dealInfoPanels.Count);
        Assert.Equal(2, UIWorldSelector.Instance.GetNumWorldUnlocked());
    }

    [Fact]
    public void EscapeLeavesTheLevelUnfinished()
    {
        Start();
        // Escape inside the level brings back the selector with input on. The level is left not
        // completed, with no blocks, and no user stats are saved for the deal, so GetUserStats
        // gives null.
        Input("click DealButton(Clone)", "key Escape");
        Assert.True(UIWorldSelector.Instance.gameObject.activeSelf);
        Assert.True(UIWorldSelector.Instance.inputEnabled);
        Assert.False(GameHandler.Instance.levelCompleted);
        Assert.Empty(LevelHandler.Instance.gameBlocks);
        Assert.Null(DealHandler.Instance.GetUserStats(GameHandler.Instance.activeDeal));
    }

    [Fact]
    public void TheDevButtonTogglesTheDealTexts()
    {
        Start();
        UIDealInfoPanel deal = UIWorldSelector.Instance.worldPanels[0].dealInfoPanels[0];
        // The dev text shows the deal id and its win count, and the test user panel appears; a
        // second click hides the text again.
        Input("click DevButton");
        Assert.True(deal.devText.gameObject.activeSelf);
        Assert.Equal("w1-tutorial wins 0", deal.devText.text);
        Assert.True(UIWorldSelector.Instance.devTestUserPanel.gameObject.activeSelf);
        Input("click DevButton");
        Assert.False(deal.devText.gameObject.activeSelf);
    }

    [Fact]
    public void BlocksMoveByPointerDragAndDoubleTap()
    {
        Start();
        Input("click DealButton(Clone)");
        LevelHandler level = LevelHandler.Instance;
        BlockObject one = level.normalStacks[0].GetTopBlock();
        BlockObject three = level.normalStacks[1].GetTopBlock();
        BlockObject underThree = level.normalStacks[1].blockObjects[0];
        // Top of the first normal stack is a 1, top of the second is a 3.
        Assert.Equal((1, 3), (one.blockNumber, three.blockNumber));

        // A stack that cannot take the block sends it back.
        Vector3 home = three.transform.position;
        // Win stack 1 does not take this 3, so the drop puts the block back at its old position on
        // its old stack.
        Drag(three, level.winStacks[1].transform.position);
        Assert.Equal(home, three.transform.position);
        Assert.Same(level.normalStacks[1], three.currentStack);

        // Two quick presses on the 1 are a double tap. It sends the block to win stack 0 and onto
        // that stack's position.
        Input(PointAt(one), "down", "up", "down", "up");
        Assert.Same(level.winStacks[0], one.currentStack);
        Assert.Equal(level.winStacks[0].transform.position, one.transform.position);

        // The 3 dropped on the stack the 1 left is taken. The block that was under the 3 is
        // revealed, and the failed drop earlier is not counted, so there are two moves.
        Drag(three, level.normalStacks[0].transform.position);
        Assert.Same(level.normalStacks[0], three.currentStack);
        Assert.Equal(level.normalStacks[0].transform.position, three.transform.position);
        Assert.False(underThree.hidden);
        Assert.Equal(2, level.moves);
    }

    [Fact]
    public void TheSolverWinsASmallDealSavesItsStatsAndMovesOn()
    {
        // Loads the scene with the Solver robot style and replaces its test deals with two small
        // deals whose blocks go up to 2.
        MainScene.Load("Solver");
        RobotSolverSettings solver = GameHandler.Instance.robotPlayer.solverSettings;
        solver.testDeals.Clear();
        foreach (string id in new[] { "small1", "small2" })
        {
            var deal = ScriptableObject.CreateInstance<DealObject>();
            deal.id = deal.dealName = id;
            deal.maxBlockNumber = 2;
            solver.testDeals.Add(deal);
        }
        // The Solver writes small1's robot stats to this file. The loop runs frames until the file
        // records a win, for at most 6000 frames.
        string file = Path.Combine(dataPath, "RobotData_small1.ioio");
        for (int frame = 0; frame < 6000 && !(File.Exists(file) && File.ReadAllText(file).Contains("\"wins\":1")); frame++) Host.Frame();

        // A new RobotStats with the deal's id reads the saved stats back (see RuleTests). After
        // the win the Solver has moved on to small2, and the user stats also count the win.
        var stats = new RobotStats("small1", "small1");
        Assert.Equal((1, 1), (stats.tries, stats.wins));
        Assert.True(stats.movesToWin > 0);
        Assert.Same(solver.testDeals[1], GameHandler.Instance.activeDeal);
        Assert.Equal(1, DealHandler.Instance.GetUserStats(solver.testDeals[0]).wins);
        // The moves weighed one step before are kept, so a block is not moved straight back.
        Assert.NotEmpty(GameHandler.Instance.robotPlayer.prevBlockMoves);

        // After the last test deal the Solver stops.
        WinLevel();
        // WinLevel wins small2 by hand; with no test deal left the game returns to world select,
        // and small2's robot stats record the win.
        Assert.Equal(GameHandler.GameState.WorldSelect, GameHandler.Instance.gameState);
        Assert.Equal(1, new RobotStats("small2", "small2").wins);

        // The Clear test data menu command deletes the saved robot stats file.
        Input("menu Clear test data");
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void TheHelperHintsTheNextMoveAfterEachMove()
    {
        // With the Helper style, entering the level lights the first stack's top 1 in its
        // highlight colour as the hint.
        Start("Helper");
        Input("click DealButton(Clone)");
        LevelHandler level = LevelHandler.Instance;
        BlockObject one = level.normalStacks[0].GetTopBlock();
        Assert.Equal(one.highlightColor, one.blockRenderer.material.color);

        // The next hint replaces it: one block lit, one that a stack can take.
        one.DoubleClick();
        // Single also checks that exactly one block is lit.
        BlockObject hint = level.gameBlocks.Single(b => b.blockRenderer.material.color.Equals(b.highlightColor));
        Assert.Contains(level.normalStacks.Cast<BaseStack>().Concat(level.winStacks), s => s.CanAdd(hint));

        // A highest block on another of its number may go to an empty stack to show that one.
        var types = GameHandler.Instance.GetGameWorldSettings().blockSettings;
        // Gets the one game block of a block type index and number; types are the current world's
        // block settings.
        BlockObject Get(int type, int number) => level.gameBlocks.Single(b => b.blockSettings == types[type] && b.blockNumber == number);
        // Takes every block off its stack, unlinks it and hides it, so the lines below can build a
        // position by hand with PutOnStack.
        foreach (BlockObject block in level.gameBlocks)
        {
            block.RemoveFromStack(block.currentStack);
            block.childObject = null;
            block.hidden = true;
        }
        // Each type's 1 goes to its win stack. The deal stack gets the 2s of all three types with
        // type 2's 3 on top, and normal stack 1 holds type 0's 3 under type 1's 3.
        for (int type = 0; type < 3; type++) LevelHandler.PutOnStack(Get(type, 1), level.winStacks[type]);
        foreach (BlockObject block in new[] { Get(0, 2), Get(1, 2), Get(2, 2), Get(2, 3) }) LevelHandler.PutOnStack(block, level.dealStack[0]);
        LevelHandler.PutOnStack(Get(0, 3), level.normalStacks[1]);
        LevelHandler.PutOnStack(Get(1, 3), level.normalStacks[1]);
        // MoveDone computes the hint for this layout, and the expected hint is type 1's 3, which
        // lies on type 0's 3.
        level.MoveDone();
        Assert.Equal(Get(1, 3).highlightColor, Get(1, 3).blockRenderer.material.color);
    }

    [Fact]
    public void AnAudioEventPlaysOnAFreeAudioSource()
    {
        Start();
        Input("wait 1");
        AudioObject sound = UIWorldSelector.Instance.worldUnlockAudioObject;
        // Two different audio events posted together play at once on two sources, each with its
        // first clip.
        sound.PostAudioEvent();
        UIWorldSelector.Instance.swipeStartAudioObject.PostAudioEvent();
        AudioSource[] playing = AudioManager.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();
        Assert.Equal(new[] { sound.audioClips[0], UIWorldSelector.Instance.swipeStartAudioObject.audioClips[0] }, playing.Select(s => s.clip));
    }

    [Fact]
    public void ConfettiTakesTheWorldsColours()
    {
        Start();
        ParticleController confetti = GameHandler.Instance.particleController;
        // Emits 300 particles and runs a frame so the particle system holds them. Their distinct
        // start colours must be exactly block types 0 and 2, the world background, black and
        // white, compared as sets by sorting on ToString.
        confetti.Emit(300);
        Host.Frame();
        var particles = new ParticleSystem.Particle[300];
        confetti.GetComponent<ParticleSystem>().GetParticles(particles);
        GameWorldSettings settings = GameHandler.Instance.GetGameWorldSettings();
        Color[] expected = { settings.blockSettings[0].c1, settings.blockSettings[2].c1, settings.backgroundColor, Color.black, Color.white };
        Assert.Equal(expected.OrderBy(c => c.ToString()), particles.Select(p => p.startColor).Distinct().OrderBy(c => c.ToString()));
    }

    [Fact]
    public void TheWorldRootFollowsTheCanvasScaleAndTheGroundPlaneItsSortingLayer()
    {
        MainScene.Load("InActive");
        GameObject ground = UIWorldSelector.Instance.groundPlane;
        // ScaleWorldByCanvas copies the halved canvas scale to the ground's parent on the next
        // frame. The ground's renderer sits in the Background sorting layer at order -10.
        ground.transform.parent.GetComponent<ScaleWorldByCanvas>().CanvasObject.localScale = new Vector3(0.5f, 0.5f, 1);
        Host.Frame();
        Assert.Equal(new Vector3(0.5f, 0.5f, 1), ground.transform.parent.localScale);
        Renderer renderer = ground.GetComponent<Renderer>();
        Assert.Equal(("Background", -10), (renderer.sortingLayerName, renderer.sortingOrder));
    }
}
