/*
 * Highlights the block of one suggested move and the top of its target stack, and clears the
 * previous hint on each call; ShowHint(null) only clears.
 */
using UnityEngine;

public class HintHandler : MonoBehaviour
{
    private static HintHandler _instance;

    private BlockObject hintBlock;
    private BlockObject targetBlock;

    public static HintHandler Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    // Clears the previous hint, then highlights the move's block and its target stack's top block.
    public void ShowHint(RobotMove robotMove)
    {
        if (hintBlock)
        {
            hintBlock.HighLight(false);
        }
        if (targetBlock)
        {
            targetBlock.HighLight(false);
        }

        hintBlock = null;
        targetBlock = null;

        if (robotMove == null)
        {
            return;
        }

        hintBlock = robotMove.block;
        // For an empty target stack this is null, and only the moving block lights up.
        targetBlock = robotMove.nextStack.GetTopBlock();

        hintBlock.HighLight(true);
        robotMove.nextStack.HighlightTopBlock(true);
    }
}
