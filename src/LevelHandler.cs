/*
 * Builds, runs and clears one deal at a time. InitLevel makes the stacks from templates under
 * levelTransform, creates and shuffles every block, deals them and starts the robot. After every
 * move and draw, MoveDone reveals the top of each normal stack, refreshes dragability, counts the
 * move, checks for a win and asks the robot for its next move. levelState keeps moves from
 * counting while the level is idle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelHandler : MonoBehaviour
{
    public enum LevelState
    {
        idle,
        running
    }

    public LevelState levelState = LevelState.idle;

    public GameObject blockTemplate;
    public GameObject normalStackTemplate;
    public GameObject winStackTemplate;
    public GameObject dealStackTemplate;
    public Transform levelTransform;

    public Vector3 dealStackPosition = new Vector3(-400, 700, 0);
    /// <summary>
    /// Win stacks run right from here every stackSpacing: three types give x of -150, 50 and 250;
    /// normal stacks likewise from -400.
    /// </summary>
    public Vector3 winStackPosition = new Vector3(-150, 700, 0);
    public Vector3 normalStackPosition = new Vector3(-400, 400, 0);
    public float stackSpacing = 200;

    public List<BlockObject> gameBlocks = new List<BlockObject>();
    public List<NormalStack> normalStacks = new List<NormalStack>();
    public List<WinStack> winStacks = new List<WinStack>();
    /// <summary>
    /// Holds at most one stack, created by InitLevel.
    /// </summary>
    public List<DealStack> dealStack = new List<DealStack>();

    public int moves;

    private static LevelHandler _instance;

    public static LevelHandler Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    IEnumerable<BaseStack> AllStacks()
    {
        return normalStacks.Cast<BaseStack>().Concat(winStacks).Concat(dealStack);
    }

    // Builds the deal from its start: a win stack per block type of the current world, the deal's
    // normal stacks, and the blocks 1..maxBlockNumber of each type shuffled with the deal's seed.
    // Normal stack i gets i+1 blocks, the rest wait hidden on the deal stack.
    public void InitLevel(DealObject deal)
    {
        ClearLevel();

        List<BlockSettings> blockSettings = GameHandler.Instance.GetGameWorldSettings().blockSettings;

        dealStack.Add(CreateStack<DealStack>(dealStackTemplate, dealStackPosition));
        for (int i = 0; i < blockSettings.Count; i++)
        {
            winStacks.Add(CreateStack<WinStack>(winStackTemplate, winStackPosition + Vector3.right * stackSpacing * i));
        }
        for (int i = 0; i < deal.normalStackCount; i++)
        {
            normalStacks.Add(CreateStack<NormalStack>(normalStackTemplate, normalStackPosition + Vector3.right * stackSpacing * i));
        }

        foreach (BlockSettings settings in blockSettings)
        {
            for (int number = 1; number <= deal.maxBlockNumber; number++)
            {
                // Example: three block types with maxBlockNumber 3 give nine blocks, each created
                // hidden by Init.
                BlockObject block = Instantiate(blockTemplate).GetComponent<BlockObject>();
                block.transform.SetParent(levelTransform, false);
                block.Init(settings, number);
                gameBlocks.Add(block);
            }
        }

        System.Random random = new System.Random(deal.seed);
        // A Fisher-Yates shuffle, with j drawn from 0 to i inclusive; the same seed gives the same
        // order and so the same deal.
        for (int i = gameBlocks.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            BlockObject swap = gameBlocks[i];
            gameBlocks[i] = gameBlocks[j];
            gameBlocks[j] = swap;
        }

        int next = 0;
        for (int i = 0; i < normalStacks.Count; i++)
        {
            // Nine blocks on three stacks: 1, 2 and 3 blocks go out, and the remaining three wait
            // on the deal stack; with fewer blocks the later stacks get fewer or none.
            for (int n = 0; n <= i && next < gameBlocks.Count; n++)
            {
                PutOnStack(gameBlocks[next++], normalStacks[i]);
            }
        }
        while (next < gameBlocks.Count)
        {
            PutOnStack(gameBlocks[next++], dealStack[0]);
        }

        // Placing blocks here did not count as moves; the counter starts at 0 only now.
        moves = 0;
        levelState = LevelState.running;
        UpdateStacks();
        GameHandler.Instance.robotPlayer.NextMove();
    }

    T CreateStack<T>(GameObject template, Vector3 localPosition) where T : BaseStack
    {
        GameObject stackObject = Instantiate(template);
        stackObject.transform.SetParent(levelTransform, false);
        stackObject.transform.localPosition = localPosition;
        // The template must carry T, or this returns null.
        return stackObject.GetComponent<T>();
    }

    public static void PutOnStack(BlockObject block, BaseStack stack)
    {
        block.AddToStack(stack);
        block.SnapToStack(stack);
    }

    // The old level's stacks go through their Reset and its blocks are destroyed.
    public void ClearLevel()
    {
        foreach (BaseStack stack in AllStacks())
        {
            // Stacks are reset before their blocks go; Destroy takes effect at the end of the
            // frame.
            stack.Reset();
        }
        foreach (BlockObject block in gameBlocks)
        {
            Destroy(block.gameObject);
        }

        gameBlocks.Clear();
        normalStacks.Clear();
        winStacks.Clear();
        dealStack.Clear();
        // With no level the lists are already empty, and only the state changes.
        levelState = LevelState.idle;
    }

    void UpdateStacks()
    {
        foreach (NormalStack stack in normalStacks)
        {
            BlockObject topBlock = stack.GetTopBlock();
            if (topBlock)
            {
                // This is how the block under a moved run turns face up.
                topBlock.hidden = false;
            }
        }

        foreach (BaseStack stack in AllStacks())
        {
            stack.UpdateDragability();
        }
    }

    // Called after every block move and every draw.
    public void MoveDone()
    {
        if (levelState != LevelState.running)
        {
            return;
        }

        UpdateStacks();
        moves++;

        // Example: nine blocks, all on win stacks, sum to 9 and win the deal.
        if (winStacks.Sum(stack => stack.blockObjects.Count) == gameBlocks.Count)
        {
            // Idle first, so MoveDone calls made while the game shows the win are ignored.
            levelState = LevelState.idle;
            GameHandler.Instance.LevelWon(moves);
            return;
        }

        GameHandler.Instance.robotPlayer.NextMove();
    }
}
