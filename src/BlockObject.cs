/*
 * A block shows its number and type colour when face up, or a plain back colour when hidden, and a
 * highlight overrides both. It sits on a BaseStack recorded in currentStack, and childObject links
 * it to the block lying on it, so any block heads a run up to the top. A drag goes through the
 * selected property, and a double-click either draws from the deal stack or sends the run to the
 * first win stack that accepts it. Player moves go through MoveRunToStack, which ends in
 * LevelHandler.MoveDone, while LevelHandler.PutOnStack places blocks during setup without counting
 * a move.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockObject : MonoBehaviour
{
    public MeshRenderer blockRenderer;
    public Text numberText;
    public Color backColor = new Color(0.25f, 0.25f, 0.3f);
    public Color highlightColor = Color.white;

    public int blockNumber;
    public BlockSettings blockSettings;
    /// <summary>
    /// The block lying directly on this one in the same stack, or null for the top block.
    /// </summary>
    public BlockObject childObject;
    public BaseStack currentStack;
    public bool dragable;

    private bool _hidden = true;
    private bool _selected;
    private bool highlighted;
    /// <summary>
    /// Where SnapToStack last put the block; a rejected drop sends each block of the run back here.
    /// </summary>
    private Vector3 stackPosition;
    /// <summary>
    /// Keeps the point where the block was grabbed, so the block does not jump to centre on the
    /// pointer.
    /// </summary>
    private Vector3 dragOffset;

    public bool hidden
    {
        get { return _hidden; }
        set
        {
            _hidden = value;
            UpdateVisual();
        }
    }

    // While selected the block and its run follow the pointer; on release the first selected
    // stack that can take the block takes the run, else the run goes back.
    public bool selected
    {
        get { return _selected; }
        set
        {
            // Setting the same value again returns here, so selectedStacks is not cleared twice
            // and a drop is not tried twice.
            if (value == _selected)
            {
                return;
            }

            _selected = value;

            if (value)
            {
                dragOffset = transform.position - PointerPosition();
                ObjectSelector.Instance.selectedStacks.Clear();
                return;
            }

            foreach (BaseStack stack in ObjectSelector.Instance.selectedStacks)
            {
                if (stack.CanAdd(this))
                {
                    MoveRunToStack(stack);
                    return;
                }
            }

            // Only this block and the blocks above it go back; blocks under it never moved.
            for (BlockObject block = this; block; block = block.childObject)
            {
                block.transform.position = block.stackPosition;
            }
        }
    }

    public void Init(BlockSettings settings, int number)
    {
        blockSettings = settings;
        blockNumber = number;
        hidden = true;
    }

    void Update()
    {
        if (!_selected)
        {
            return;
        }

        // The delta is taken from this block alone and added to every block of the run, which
        // keeps their spacing. Example: pointer (10,0) plus offset (5,-3) gives (15,-3); a block
        // at (12,-3) gets delta (3,0), and so does each child.
        Vector3 delta = PointerPosition() + dragOffset - transform.position;
        for (BlockObject block = this; block; block = block.childObject)
        {
            block.transform.position += delta;
        }
    }

    Vector3 PointerPosition()
    {
        // Shifts the input position so that the screen centre becomes the origin; on a 1080 by
        // 1920 screen, input (540,960) gives (0,0).
        return ObjectSelector.Instance.inputPosition - new Vector3(Screen.width, Screen.height) * 0.5f;
    }

    public void DoubleClick()
    {
        // Any block on the deal stack that is double-clicked draws, not only its top block.
        if (currentStack is DealStack)
        {
            ((DealStack)currentStack).Draw();
            return;
        }

        foreach (WinStack stack in LevelHandler.Instance.winStacks)
        {
            if (stack.CanAdd(this))
            {
                MoveRunToStack(stack);
                return;
            }
        }
    }

    // Moves the block with the run above it, the way RobotPlayer moves blocks.
    void MoveRunToStack(BaseStack stack)
    {
        // Removing first, then adding, then snapping matters: the snap position counts the blocks
        // already on the target, so the block must be added before it is placed. Each block of the
        // run reaches MoveDone on its own.
        RemoveFromStack(currentStack);
        AddToStack(stack);
        MoveToStack(stack);

        if (childObject)
        {
            // The child still sits on the old stack; its own AddToStack finds this block on top
            // and links it again as this block's child.
            childObject.MoveRunToStack(stack);
        }
    }

    public void HighLight(bool state)
    {
        highlighted = state;
        UpdateVisual();
    }

    void UpdateVisual()
    {
        // Highlight wins over hidden, and hidden wins over the type colour; face-up colour needs
        // blockSettings, which Init sets first.
        blockRenderer.material.color = highlighted ? highlightColor : _hidden ? backColor : blockSettings.c1;
        numberText.text = _hidden ? "" : blockNumber.ToString();
    }

    // The block under it loses its child; the run above it stays this block's child.
    public void RemoveFromStack(BaseStack stack)
    {
        // An index of 0, or -1 for a stack that does not hold the block, leaves no block below to
        // unlink.
        int index = stack.blockObjects.IndexOf(this);
        if (index > 0)
        {
            stack.blockObjects[index - 1].childObject = null;
        }

        stack.RemoveBlock(this);
    }

    public void AddToStack(BaseStack stack)
    {
        // Read before AddBlock, so this is the block that will lie under this one.
        BlockObject topBlock = stack.GetTopBlock();
        if (topBlock)
        {
            topBlock.childObject = this;
        }

        stack.AddBlock(this);
        currentStack = stack;
    }

    public void MoveToStack(BaseStack stack)
    {
        SnapToStack(stack);
        LevelHandler.Instance.MoveDone();
    }

    // Places the block at the stack's next position with the stack's sorting order for it.
    public void SnapToStack(BaseStack stack)
    {
        // Must follow AddToStack, since the stack's next position and order depend on the blocks
        // it already holds.
        stackPosition = stack.GetNextStackPosition();
        transform.position = stackPosition;
        blockRenderer.sortingOrder = stack.GetOrderInStack(this);
    }
}
