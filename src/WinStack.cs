public class WinStack : BaseStack
{
    // A shown block with no run on it: 1 on an empty stack, else the next number of the top block's type.
    public override bool CanAdd(BlockObject blockObject)
    {
        if (blockObject.hidden || blockObject.childObject)
        {
            return false;
        }

        BlockObject topBlock = GetTopBlock();

        if (topBlock == null)
        {
            return blockObject.blockNumber == 1;
        }

        return topBlock.blockSettings.blockType == blockObject.blockSettings.blockType && blockObject.blockNumber == topBlock.blockNumber + 1;
    }
}
