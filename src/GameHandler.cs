/*
 * Holds the game's mode, the current world and the deal in play, and matches each world to its
 * colour settings by the world's index in DealHandler's list. InitLevel hides the world selector
 * and has LevelHandler build the deal; LevelWon records the win, emits confetti, goes back to the
 * selector and tells the robot. Escape during a deal stops the robot and goes back as well. Awake
 * needs DealHandler awake first, with at least one world.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameHandler : MonoBehaviour
{
    public enum GameState
    {
        WorldSelect,
        InGame
    }

    public GameState gameState = GameState.WorldSelect;

    public bool testBuild;

    // One settings entry per world, in the order of DealHandler's world list.
    public List<GameWorldSettings> gameWorldSettings = new List<GameWorldSettings>();

    public RobotPlayer robotPlayer;
    public ParticleController particleController;
    public int confettiAmount = 100;

    public UnityEvent updateCurrentWorld = new UnityEvent();

    public World currentWorld;
    public DealObject activeDeal;
    public bool tutorialSequence;
    public bool levelCompleted;

    private static GameHandler _instance;

    public static GameHandler Instance
    {
        get { return _instance; }
    }

    public BaseDealObject dealObject
    {
        get { return activeDeal; }
    }

    void Awake()
    {
        _instance = this;
        currentWorld = DealHandler.Instance.worldList[0];
    }

    void Update()
    {
        if (gameState == GameState.InGame && Input.GetKeyDown(KeyCode.Escape))
        {
            robotPlayer.Stop();
            ShowWorldSelector();
        }
    }

    public GameWorldSettings GetGameWorldSettings()
    {
        return GetGameWorldSettings(currentWorld);
    }

    public GameWorldSettings GetGameWorldSettings(World world)
    {
        // A world missing from DealHandler's list gives index -1 and the list access throws;
        // Desert at index 1 reads entry 1.
        return gameWorldSettings[DealHandler.Instance.worldList.IndexOf(world)];
    }

    public void SetGameWorld(World world)
    {
        currentWorld = world;
        updateCurrentWorld.Invoke();
    }

    public void UnlockWorld(int worldIndex)
    {
        SetGameWorld(DealHandler.Instance.worldList[worldIndex]);
    }

    public void InitLevel(DealObject deal)
    {
        activeDeal = deal;
        tutorialSequence = deal is DealTutorialObject;
        levelCompleted = false;
        gameState = GameState.InGame;
        UIWorldSelector.Instance.Hide();
        LevelHandler.Instance.InitLevel(deal);
    }

    public void RestartLevel()
    {
        // Rebuilds from the same seed, so the layout repeats; LevelHandler.InitLevel already asks
        // the robot for a move before Restart runs.
        LevelHandler.Instance.InitLevel(activeDeal);
        robotPlayer.Restart();
    }

    public void LevelWon(int moves)
    {
        levelCompleted = true;
        // The win is saved before the selector is shown again.
        DealHandler.Instance.AddWin(activeDeal);
        particleController.Emit(confettiAmount);
        ShowWorldSelector();
        robotPlayer.DealWon(moves);
    }

    void ShowWorldSelector()
    {
        gameState = GameState.WorldSelect;
        // ClearLevel destroys the blocks, so the deal is left for good.
        LevelHandler.Instance.ClearLevel();
        UIWorldSelector.Instance.Show();
        UIWorldSelector.Instance.OnTransitionDone();
    }
}
