/*
 * Runs an automated player in one of three styles. Solver plays each deal in testDeals, counting
 * tries, wins and the fewest winning moves in per-deal JSON files, and moves on once a deal is won
 * or out of tries. Helper asks for a single move and passes it to the hint display. Control flows
 * from Start or DealWon into RunSolver, which starts or restarts a level; outside calls to
 * NextMove then wait robotSpeed and make one move. FindNextMove builds a shuffled list of
 * draggable blocks with legal targets and skips moves that would undo the previous round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class RobotStats
{
    public string dealName;
    public string dealId;
    public int tries;
    public int wins;
    public int movesToWin;

    /// <summary>
    /// Loads any saved values right away, so counters carry over between sessions.
    /// </summary>
    public RobotStats(string dealId, string dealName)
    {
        this.dealId = dealId;
        this.dealName = dealName;
        Load();
    }

    public void Delete()
    {
        File.Delete(GetFileName());
    }

    public void Save()
    {
        string json = JsonUtility.ToJson(this);
        File.WriteAllText(GetFileName(), json);
    }

    public void Load()
    {
        if (File.Exists(GetFileName()))
        {
            if (!File.Exists(GetFileName()))
            {
                Debug.Log("nothing to open");
                return;
            }
            
            string json = File.ReadAllText(GetFileName());
            
            if (json.Length == 0)
            {
                Debug.Log("nothing in file");
                return;
            }

            // Overwrites every serialized field with the file's contents, including dealId and
            // dealName.
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }



    private string GetFileName()
    {
        // A deal id of "42" gives persistentDataPath/RobotData_42.ioio.
        return Application.persistentDataPath + "/RobotData_" + dealId + ".ioio";
    }
}

[System.Serializable]
public class RobotMove
{
    /// <summary>
    /// The constructor leaves nextStack null; FindNextMove treats null as having no legal
    /// destination.
    /// </summary>
    public BlockObject block;
    public BaseStack nextStack;
    public BaseStack currentStack;

    public RobotMove(BlockObject block, BaseStack currentStack)
    {
        this.block = block;
        this.currentStack = currentStack;
    }
}

[System.Serializable]
public class RobotSolverSettings
{
    /// <summary>
    /// RunSolver advances only when tries is greater than this, and tries is incremented after the
    /// check, so 10 allows 11 attempts: tries goes from 0 to 11.
    /// </summary>
    public int triesPerDeal = 10;
    public float robotSpeed = 0.05f;

    public List<DealObject> testDeals = new List<DealObject>();

    public List<RobotStats> robotStats = new List<RobotStats>();

    [HideInInspector]
    public int currentTestId;

    [HideInInspector]
    public DealObject currentTestDeal;
}

public class RobotPlayer : MonoBehaviour 
{
    public enum RobotStyle{InActive, Solver, Helper}
    public RobotStyle robotStyle;
    
    public RobotSolverSettings solverSettings;
    
    private int moveCount;

    public List<RobotMove> prevBlockMoves = new List<RobotMove>();

    public List<RobotMove> blockMoves = new List<RobotMove>();

	void Start() 
	{
        switch (robotStyle)
        {
            case RobotStyle.InActive:
            break;

            case RobotStyle.Helper:
            break;

            case RobotStyle.Solver:
            {
                if (solverSettings.testDeals.Count > 0)
                {
                    // currentTestId must be a valid index into testDeals here.
                    solverSettings.currentTestDeal = solverSettings.testDeals[solverSettings.currentTestId];

                    RunSolver();
                }
            }
            break;
        }

        prevBlockMoves.Clear();
	}

    public void Stop()
    {
        // Cancels any pending DoThinkingBreak so no move arrives after stopping.
        StopAllCoroutines();
        moveCount = 0;
    }

    public void Restart()
    {
        moveCount = 0;

        prevBlockMoves.Clear();
        blockMoves.Clear();
    }

    public void DealWon(int playMoves)
    {
        switch (robotStyle)
        {
            case RobotStyle.InActive:
            break;

            case RobotStyle.Helper:
            break;

            case RobotStyle.Solver:
            {
                RobotStats stats = GetRobotStats(solverSettings.currentTestDeal);

                stats.wins++;

                // A movesToWin of 0 means no win is recorded yet; after that the minimum is kept:
                // wins in 80, then 65, then 70 store 65.
                if (stats.movesToWin == 0)
                {
                    stats.movesToWin = playMoves;
                }
                else if (stats.movesToWin > 0 && playMoves < stats.movesToWin)
                {
                    stats.movesToWin = playMoves;
                }

                stats.Save();

                // wins is now above zero, so RunSolver moves straight on to the next deal.
                RunSolver();
            }
            break;
        }
    }

    public void NextMove()
    {
        // Keeps at most one thinking break pending, since each call would otherwise start another.
        StopAllCoroutines();

        switch (robotStyle)
        {
            case RobotStyle.InActive:
            break;

            case RobotStyle.Helper:
            {
                RobotMove robotMove = FindNextMove();

                if (robotMove == null)
                {
                    // With no legal move, the hint falls back to the top of the deal stack, with
                    // dealStack[0] as both source and destination; if that stack is empty,
                    // ShowHint receives null.
                    if (LevelHandler.Instance.dealStack[0].blockObjects.Count > 0)
                    {
                        robotMove = new RobotMove(LevelHandler.Instance.dealStack[0].blockObjects[0], LevelHandler.Instance.dealStack[0]);
                        robotMove.nextStack = LevelHandler.Instance.dealStack[0];
                    }
                }

                HintHandler.Instance.ShowHint(robotMove);
            }
            break;

            case RobotStyle.Solver:
            {
                if (LevelHandler.Instance.levelState == LevelHandler.LevelState.running)
                {
                    StartCoroutine(DoThinkingBreak());
                }
            }
            break;
        }
    }

    /// <summary>
    /// Recurses past deals that are already won or have used up their tries, and returns without
    /// starting anything once the list is exhausted; otherwise it starts one more try and saves the
    /// count immediately.
    /// </summary>
    private void RunSolver()
    {
        RobotStats stats = GetRobotStats(solverSettings.currentTestDeal);

        if (stats.wins > 0)
        {
            solverSettings.currentTestId += 1;
            if (solverSettings.currentTestId >= solverSettings.testDeals.Count)
            {
                return;
            }
            solverSettings.currentTestDeal = solverSettings.testDeals[solverSettings.currentTestId];
            
            RunSolver();
            return;
        }
        
        if (stats.tries > solverSettings.triesPerDeal)
        {
            solverSettings.currentTestId += 1;
            if (solverSettings.currentTestId >= solverSettings.testDeals.Count)
            {
                return;
            }
            solverSettings.currentTestDeal = solverSettings.testDeals[solverSettings.currentTestId];

            RunSolver();
            return;
        }

        // Restarts in place only when the same deal is already running; in every other case the
        // level is initialised fresh.
        if (LevelHandler.Instance.levelState == LevelHandler.LevelState.running && GameHandler.Instance.activeDeal == solverSettings.currentTestDeal)
        {
            GameHandler.Instance.RestartLevel();
        }
        else
        {
            GameHandler.Instance.InitLevel(solverSettings.currentTestDeal);
        }
        stats.tries++;
        stats.Save();
    }

    private IEnumerator DoThinkingBreak()
    {
        yield return new WaitForSeconds(solverSettings.robotSpeed);

        if (LevelHandler.Instance.levelState != LevelHandler.LevelState.running)
        {
            // Level has ended
            yield break;
        }

        RobotMove nextMove = FindNextMove();

        // The joker is checked first: after more than 50 moves with an empty deal stack, a block
        // goes back to the deal stack, and resetting moveCount keeps the draw rule below from also
        // firing.
        if (moveCount > 50 && LevelHandler.Instance.dealStack[0].blockObjects.Count == 0)
        {
            print("ROBOT JOKER MOVE");

            nextMove = FindJokerMove();
            moveCount = 0;
        }

        // After more than 20 moves while the deal stack still has blocks, this step draws instead
        // of moving.
        if (moveCount > 20 && LevelHandler.Instance.dealStack[0].blockObjects.Count > 0)
        {
            LevelHandler.Instance.dealStack[0].Draw();
            moveCount = 0;
            yield break;
        }

        if (nextMove != null)
        {
            MoveBlock(nextMove.block, nextMove.nextStack);
            moveCount++;
        }
        else
        {
            if (LevelHandler.Instance.dealStack[0].blockObjects.Count > 0)
            {
                LevelHandler.Instance.dealStack[0].Draw();
                moveCount = 0;
            }
            else
            {
                if (moveCount > 50)    
                {
                    //robot is busy, try again later!
                    moveCount = 0;
                    yield break;
                }

                // With nothing to draw and no move, the attempt is abandoned; RunSolver then
                // counts a new try or advances.
                print("ROBOT FAILED! 2");
                RunSolver();
            }
        }
    }

    private RobotMove FindJokerMove()
    {
        // 1000 acts as a ceiling; the normal stack with the fewest non-hidden blocks wins, and on
        // a tie the first such stack is kept.
        int bestCount = 1000;
        NormalStack bestStack = null;
        BlockObject bestBlock = null;

        foreach (NormalStack stack in LevelHandler.Instance.normalStacks)
        {
            int vCount = GetVisibleBlocksInStack(stack);
            if (vCount == 0)
            {
                continue;
            }

            if (vCount < bestCount)
            {
                bestCount = vCount;
                bestStack = stack;
                bestBlock = bestStack.GetTopBlock();
            }
        }

        return new RobotMove(bestBlock, bestBlock.currentStack) {nextStack = LevelHandler.Instance.dealStack[0]};
    }

    int GetVisibleBlocksInStack(NormalStack stack)
    {
        int count = 0;

        foreach (BlockObject block in stack.blockObjects)
        {
            if (!block.hidden)
            {
                count++;
            }
        }

        return count;
    }

    private RobotMove FindNextMove()
    {
        // prevBlockMoves receives every candidate from the previous call, not just the move that
        // was played.
        prevBlockMoves.Clear();
        prevBlockMoves.AddRange(blockMoves);

        blockMoves.Clear();

        RobotMove bestMove = null;

        foreach (BlockObject block in LevelHandler.Instance.gameBlocks)
        {
            if (block.dragable)
            {
                blockMoves.Add(new RobotMove(block, block.currentStack));
            }
        }

        blockMoves = ShuffleMovesList(blockMoves);

        foreach (RobotMove move in blockMoves)
        {
            foreach (NormalStack normalStack in LevelHandler.Instance.normalStacks)
            {
                // The last stack that accepts the block wins, and win stacks are checked after
                // normal stacks, so a win stack overrides.
                if (normalStack.CanAdd(move.block))
                {
                    move.nextStack = normalStack;
                } 
            }

            foreach (WinStack winStack in LevelHandler.Instance.winStacks)
            {
                if (winStack.CanAdd(move.block))
                {
                    move.nextStack = winStack;
                } 
            }

            if (move.nextStack != null)
            {
                // A block with the deal's maximum blockNumber that already sits at index 0 of its
                // stack is not moved onto another normal stack.
                if (move.block.blockNumber == GameHandler.Instance.activeDeal.maxBlockNumber && move.currentStack.blockObjects.Count > 0 && move.currentStack.blockObjects[0] == move.block && move.nextStack is NormalStack)
                {
                    move.nextStack = null;
                }
            }
        }

        for (int i = 0; i < blockMoves.Count; i++)
        {
            if (blockMoves[i].nextStack != null)
            {
                // Shuffling makes the choice random among legal moves; a move is rejected when it
                // sends a block back to the stack it occupied in the previous round.
                if (!IsInPrevMovesList(blockMoves[i]))
                {
                    bestMove = blockMoves[i];
                    break;
                }
            }
        }

        return bestMove;
    }

    bool IsInPrevMovesList(RobotMove thisMove)
    {
        if (prevBlockMoves.Count == 0)
        {
            return false;
        }

        foreach (RobotMove move in prevBlockMoves)
        {
            if (move != null)
            {
                if (move.block == thisMove.block && move.currentStack == thisMove.nextStack)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void MoveBlock(BlockObject block, BaseStack stack)
    {
        // Removes, adds and then animates; the recursion carries the whole childObject chain onto
        // the same stack in order.
        block.RemoveFromStack(block.currentStack);

        block.AddToStack(stack);
        block.MoveToStack(stack);

        if (block.childObject)
        {
            MoveBlock(block.childObject, stack);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle done in place; it returns the same list. Each call creates a new
    /// System.Random seeded from the clock.
    /// </summary>
    public static List<RobotMove> ShuffleMovesList(List<RobotMove> aList)
    {
        System.Random random = new System.Random();
        
        RobotMove swapMove;
        
        int n = aList.Count;
        for (int i = 0; i < n; i++) {
            // NextDouble returns a random number between 0 and 1.
            int r = i + (int)(random.NextDouble() * (n - i));
            swapMove = aList[r];
            aList[r] = aList[i];
            aList[i] = swapMove;
        }
        
        return aList;
    }

    /// <summary>
    /// Finds stats by deal id; an unknown id creates an entry, loads its file and caches it in
    /// robotStats.
    /// </summary>
    public RobotStats GetRobotStats(DealObject deal)
    {
        foreach (RobotStats robotStats in solverSettings.robotStats)
        {
            if (robotStats.dealId == deal.id)
            {
                return robotStats;
            }
        }

        RobotStats newRobotStats = new RobotStats(deal.id, deal.dealName);
        solverSettings.robotStats.Add(newRobotStats);

        return newRobotStats;
    }

    [ContextMenu("Clear test data")]
    void ClearTestData()
    {
        foreach (DealObject deal in solverSettings.testDeals)
        {
            RobotStats stats = GetRobotStats(deal);

            if (stats != null)
            {
                stats.Delete();
            }
        }

        solverSettings.robotStats.Clear();
    }
}
