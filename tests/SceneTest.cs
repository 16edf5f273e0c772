using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a temporary persistentDataPath and the start's scene, cleared after.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;
    /// <summary>What the game logs, exceptions the stand-in caught included.</summary>
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Host.Clear();
        Console.SetOut(stdout);
    }

    protected static void Start(string robotStyle = "InActive")
    {
        MainScene.Load(robotStyle);
        Host.Frame();
    }

    protected static void Input(params string[] lines)
    {
        foreach (string line in lines) Host.Command(line);
    }

    /// <summary>The input line that puts the pointer where ObjectSelector looks for the block.</summary>
    protected static string PointAt(BlockObject block, float dx = 0, float dy = 0)
    {
        Vector3 p = block.transform.position;
        return FormattableString.Invariant($"move {p.x - 25 + Screen.width / 2f + dx} {p.y + Screen.height / 2f + dy}");
    }

    protected static void Drag(BlockObject block, Vector3 to)
    {
        Input(PointAt(block), "down", PointAt(block, 10), FormattableString.Invariant($"move {to.x + Screen.width / 2f} {to.y + Screen.height / 2f - 40}"), "up");
    }

    /// <summary>Ends the level as won: every block goes to its type's win stack by the blocks' own moves.</summary>
    protected static void WinLevel()
    {
        LevelHandler level = LevelHandler.Instance;
        var types = GameHandler.Instance.GetGameWorldSettings().blockSettings;
        foreach (BlockObject block in level.gameBlocks.OrderBy(b => b.blockNumber).ToList())
        {
            WinStack stack = level.winStacks[types.IndexOf(block.blockSettings)];
            block.RemoveFromStack(block.currentStack);
            block.childObject = null;
            block.AddToStack(stack);
            block.MoveToStack(stack);
        }
    }
}
