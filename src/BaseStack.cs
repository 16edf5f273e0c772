/*
 * Base component for a stack of BlockObjects kept in list order, with the last entry treated as
 * the top. It offers overridable hooks for adding, removing, creating and fading, several of which
 * do nothing here. It also holds shared logic for sort order within the stack and for deciding
 * which blocks are marked dragable.
 */
using System.Collections.Generic;
using UnityEngine;
public class BaseStack : MonoBehaviour
{
    public int stackSort;


    public List<BlockObject> blockObjects = new List<BlockObject>();

    public float _overlapWidth = 28;
    public float overlapWidth
    {
        get
        {
            // The stored width is unscaled; the getter multiplies it by the screen scale, so the
            // setter expects an unscaled value.
            return _overlapWidth * ScreenManager.Instance.scale;
        }
        set
        {
            _overlapWidth = value;
        }
    }
    public virtual bool CanAdd(BlockObject blockObject)
    {
        return false;
    }

    public virtual void AddBlock(BlockObject blockObject)
    {
        blockObjects.Add(blockObject);
    }

    public virtual void RemoveBlock(BlockObject blockObject)
    {
        blockObjects.Remove(blockObject);
    }

    public virtual void CreateStack(BlockObject[] blocks)
    {
    }

    public virtual void FadeOut()
    {
    }

    /// <summary>
    /// Returns the 1-based position plus stackSort: with stackSort 10, the third block gets 13, and
    /// a block not in the list gets 10.
    /// </summary>
    public virtual int GetOrderInStack(BlockObject block)
    {
        for(int i = 0; i < blockObjects.Count; i++)
        {
            if(blockObjects[i] == block)
            {
                return i+1+stackSort;
            }
        }

        return stackSort;
    }

    public virtual void UpdateDragability()
    {
        // Walks from the end of the list; each block is cleared first, and a block with no
        // childObject is always dragable.
        for (int i = blockObjects.Count - 1; i >= 0;i--)
        {
            blockObjects[i].dragable = false;

            if (!blockObjects[i].childObject)
            {
                blockObjects[i].dragable = true;
                continue;
            }

            BlockObject childBlock = blockObjects[i].childObject;

            //if lower block is differen type then child block, enable dragability
            if (childBlock && childBlock.blockNumber == (blockObjects[i].blockNumber - 1))
            {
                // Depends on the child's flag; a child later in the list has already been set in
                // this pass.
                if (childBlock.dragable)
                {
                    if (childBlock.blockSettings.blockType != blockObjects[i].blockSettings.blockType)
                    {
                        if(blockObjects[i].hidden == false)
                        {
                            blockObjects[i].dragable = true;
                        }
                    }
                }
            }
        }
    }

    public BlockObject GetTopBlock()
    {
        if(blockObjects.Count == 0)
        {
            return null;
        }

        return blockObjects[blockObjects.Count - 1];
    }

    public virtual void HighlightTopBlock(bool state)
    {
        if (blockObjects.Count == 0)
        {
            return;
        }

        blockObjects[blockObjects.Count - 1].HighLight(state);
    }
    /// <summary>
    /// Destroys the whole stack GameObject rather than only clearing the list.
    /// </summary>
    public virtual void Reset()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    public bool CanReceiveBlocks()
    {
        if(blockObjects.Count == 0)
        {
            return true;
        }

        return true;
    }

    public virtual Vector3 GetNextStackPosition()
    {
        return transform.position;
    }
}
