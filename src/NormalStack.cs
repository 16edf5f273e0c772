using UnityEngine;

public class NormalStack : BaseStack
{
    // An empty stack takes only the deal's highest number; else the top block must be shown, one
    // higher and of another type.
    public override bool CanAdd(BlockObject blockObject)
    {
        if (blockObject.hidden || blockObjects.Contains(blockObject))
        {
            return false;
        }

        BlockObject topBlock = GetTopBlock();

        if (topBlock == null)
        {
            return blockObject.blockNumber == GameHandler.Instance.activeDeal.maxBlockNumber;
        }

        return !topBlock.hidden && topBlock.blockNumber == blockObject.blockNumber + 1 && topBlock.blockSettings.blockType != blockObject.blockSettings.blockType;
    }

    // The top block lies overlapWidth below the one before it.
    public override Vector3 GetNextStackPosition()
    {
        return transform.position - Vector3.up * overlapWidth * (blockObjects.Count - 1);
    }
}
