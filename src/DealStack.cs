public class DealStack : BaseStack
{
    // Deals the top blocks face up, one onto each normal stack, then the move is done.
    public void Draw()
    {
        foreach (NormalStack stack in LevelHandler.Instance.normalStacks)
        {
            BlockObject block = GetTopBlock();
            if (block == null)
            {
                break;
            }

            block.RemoveFromStack(this);
            block.hidden = false;
            LevelHandler.PutOnStack(block, stack);
        }

        LevelHandler.Instance.MoveDone();
    }
}
