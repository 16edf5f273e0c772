/*
 * Per-world colours: a background, one BlockSettings per block type, whose count sets the block
 * types and win stacks of a deal, and a level select colour; NormalStack compares the blockType
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameWorldSettings
{
    public Color backgroundColor;
    public List<BlockSettings> blockSettings = new List<BlockSettings>();
    public LevelSelectSettings levelSelectSettings;
}

[System.Serializable]
public class BlockSettings
{
    public string blockType;
    public Color c1;
}

[System.Serializable]
public class LevelSelectSettings
{
    public Color c3;
}
