/*
 * Checks single game rules on small set-ups built inside an opened level. Block makes a block of a
 * given type and number from LevelHandler's template, and Stack puts blocks on a fresh stack with
 * AddToStack in the order given. The tests cover which blocks normal and win stacks take, which
 * blocks can be dragged, the drag threshold and double-tap timing, audio clip choice and its
 * minimum interval, FloatMinMax value types, world unlocking from saved deal stats, robot stats
 * files, and the list helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.ReorderableList;
using Assets.ReorderableList.Helpers;
using Malee;
using UnityEngine;
using Xunit;

public class RuleTests : SceneTest
{
    /// <summary>
    /// Needs a loaded level, since it reads LevelHandler's template and GameHandler's world
    /// settings. This is why each test calls Start and opens a deal first.
    /// </summary>
    static BlockObject Block(int type, int number, bool hidden = false)
    {
        var block = Object.Instantiate(LevelHandler.Instance.blockTemplate).GetComponent<BlockObject>();
        block.Init(GameHandler.Instance.GetGameWorldSettings().blockSettings[type], number);
        block.hidden = hidden;
        return block;
    }

    static T Stack<T>(params BlockObject[] blocks) where T : BaseStack, new()
    {
        T stack = new GameObject("Stack").AddComponent<T>();
        foreach (BlockObject block in blocks) block.AddToStack(stack);
        return stack;
    }

    [Fact]
    public void StacksTakeOnlyWhatTheRulesAllow()
    {
        Start();
        Input("click DealButton(Clone)");
        NormalStack normal = Stack<NormalStack>();
        // An empty normal stack refuses a 2 and takes a 3.
        Assert.False(normal.CanAdd(Block(0, 2)));
        BlockObject three = Block(0, 3);
        Assert.True(normal.CanAdd(three));
        three.AddToStack(normal);
        // With the 3 on it, the stack refuses the same block, a 2 of the same type, a 1 and a
        // hidden 2. It takes a shown 2 of another type, but not once the 3 itself is hidden.
        Assert.False(normal.CanAdd(three));
        Assert.False(normal.CanAdd(Block(0, 2)));
        Assert.False(normal.CanAdd(Block(1, 1)));
        Assert.False(normal.CanAdd(Block(1, 2, hidden: true)));
        Assert.True(normal.CanAdd(Block(1, 2)));
        three.hidden = true;
        Assert.False(normal.CanAdd(Block(1, 2)));

        // An empty win stack takes a 1 but not a 2. Once it holds type 0's 1 it takes type 0's 2,
        // but not type 1's, and not a 2 carrying a child block.
        WinStack win = Stack<WinStack>();
        Assert.False(win.CanAdd(Block(0, 2)));
        Assert.True(win.CanAdd(Block(0, 1)));
        Block(0, 1).AddToStack(win);
        Assert.True(win.CanAdd(Block(0, 2)));
        Assert.False(win.CanAdd(Block(1, 2)));
        BlockObject withRun = Block(0, 2);
        withRun.childObject = Block(1, 1);
        Assert.False(win.CanAdd(withRun));
    }

    [Fact]
    public void OnlyShownRunsOfDescendingAlternatingBlocksAreDragable()
    {
        Start();
        Input("click DealButton(Clone)");
        // Both stacks have a hidden 3 at the bottom. In broken the top 1 lies on a 2 of the same
        // type, while run alternates types all the way up.
        BlockObject[] broken = { Block(1, 3, hidden: true), Block(0, 3), Block(1, 2), Block(1, 1) };
        BlockObject[] run = { Block(1, 3, hidden: true), Block(0, 3), Block(1, 2), Block(0, 1) };
        Stack<NormalStack>(broken).UpdateDragability();
        NormalStack stack = Stack<NormalStack>(run);
        stack.UpdateDragability();
        // Only a shown top run that descends by one and alternates types can be dragged. In broken
        // the same-type pair ends the run at the top block.
        Assert.Equal(new[] { false, false, false, true }, broken.Select(b => b.dragable));
        Assert.Equal(new[] { false, true, true, true }, run.Select(b => b.dragable));

        stack.stackSort = 10;
        // With stackSort 10, run's third block gets 13, and broken's first block, which is not on
        // this stack, gets 10.
        Assert.Equal(13, stack.GetOrderInStack(run[2]));
        Assert.Equal(10, stack.GetOrderInStack(broken[0]));
    }

    [Fact]
    public void APressBecomesADragPastFivePixelsAndSlowTapsAreNoDoubleTap()
    {
        Start();
        Input("click DealButton(Clone)");
        NormalStack stack = LevelHandler.Instance.normalStacks[0];
        BlockObject one = stack.GetTopBlock();
        // A 4-pixel move after the press does not select the block, 6 pixels does, and release
        // deselects it.
        Input(PointAt(one), "down", PointAt(one, 4));
        Assert.False(one.selected);
        Input(PointAt(one, 6));
        Assert.True(one.selected);
        Input("up");
        Assert.False(one.selected);

        // Taps 0.3 s apart are too slow for a double tap, so the block stays on its stack.
        Input("wait 0.5", PointAt(one), "down", "up", "wait 0.3", "down", "up");
        Assert.Same(stack, one.currentStack);
    }

    [Fact]
    public void ClipsFollowTheSelectTypeAndEventsKeepTheMinimumInterval()
    {
        Start();
        AudioObject sound = ScriptableObject.CreateInstance<AudioObject>();
        // Three mono clips of 88200 samples at 44100 Hz, two seconds each.
        AudioClip[] clips = Enumerable.Range(0, 3).Select(i => AudioClip.Create("clip" + i, 88200, 1, 44100, false)).ToArray();
        sound.audioClips = clips;
        sound.clipSelectType = AudioObject.ClipSelectType.Sequence;
        // Sequence wraps back to the first clip after the last, and RandomNoRepeat never gives the
        // same clip twice in a row over 30 picks.
        Assert.Equal(new[] { clips[0], clips[1], clips[2], clips[0] }, Enumerable.Range(0, 4).Select(i => sound.audioClip));
        sound.clipSelectType = AudioObject.ClipSelectType.RandomNoRepeat;
        AudioClip[] picks = Enumerable.Range(0, 30).Select(i => sound.audioClip).ToArray();
        Assert.All(picks.Zip(picks.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));

        // With no clips audioClip is null, but in a test build it falls back to AudioManager's
        // debug clip.
        sound.audioClips = new AudioClip[0];
        Assert.Null(sound.audioClip);
        GameHandler.Instance.testBuild = true;
        Assert.Same(AudioManager.Instance.debugAudioClip, sound.audioClip);

        sound.audioClips = clips;
        AudioSource[] sources = AudioManager.Instance.GetComponentsInChildren<AudioSource>();
        // Two posts at the same moment play only once; after 0.6 s a third post plays on a second
        // source.
        Input("wait 1");
        sound.PostAudioEvent();
        sound.PostAudioEvent();
        Assert.Equal(1, sources.Count(s => s.isPlaying));
        Input("wait 0.6");
        sound.PostAudioEvent();
        Assert.Equal(2, sources.Count(s => s.isPlaying));
    }

    [Fact]
    public void ValuesFollowTheirValueType()
    {
        Start();
        Input("wait 1.5");
        // Random values stay within 0.2 to 1 over 20 draws.
        var random = new FloatMinMax(0) { min = 0.2f, max = 1f };
        Assert.All(Enumerable.Range(0, 20).Select(i => random.GetValue()), v => Assert.InRange(v, 0.2f, 1f));

        var increasing = new FloatMinMax(0) { min = 0.2f, max = 1f, valueType = FloatMinMax.ValueType.Increasing };
        // Increasing starts at min 0.2 and gives 0.3 and then 0.3875 within the same frame. After
        // 1.1 s of waiting it starts at min again.
        Assert.Equal(new[] { 0.2f, 0.3f, 0.3875f }, new[] { increasing.GetValue(), increasing.GetValue(), increasing.GetValue() }, new FloatComparer());
        Input("wait 1.1");
        Assert.Equal(0.2f, increasing.GetValue());

        var decreasing = new FloatMinMax(0) { min = 0.2f, max = 1f, valueType = FloatMinMax.ValueType.Decreasing };
        // Decreasing starts at max 1, then gives 0.9.
        Assert.Equal(new[] { 1f, 0.9f }, new[] { decreasing.GetValue(), decreasing.GetValue() }, new FloatComparer());
    }

    /// <summary>
    /// Treats floats as equal within 1e-4. GetHashCode returns 0 for all, so every pair is decided
    /// by Equals.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4; }
        public int GetHashCode(float f) { return 0; }
    }

    [Fact]
    public void TwoWonDealsUnlockTheNextWorldAndTheIndexStaysWithinTheUnlocked()
    {
        // Wins saved for the tutorial and deal1 leave world 1 locked.
        new DealUserStats("w1-tutorial") { wins = 1 }.Save();
        new DealUserStats("w1-deal1") { wins = 1 }.Save();
        Start();
        Assert.True(UIWorldSelector.Instance.worldPanels[1].isLocked);
        Host.Clear();

        // Deal1's file stays after Host.Clear, so adding deal3's record unlocks world 1, and only
        // world 2 shows its lock image.
        new DealUserStats("w1-deal3") { wins = 2 }.Save();
        Start();
        UIWorldSelector screen = UIWorldSelector.Instance;
        Assert.Equal(new[] { false, false, true }, screen.worldPanels.Select(p => p.isLocked));
        Assert.Equal(new[] { false, true }, screen.worldPanels.Skip(1).Select(p => p.worldLockedImage.gameObject.activeSelf));
        Assert.Equal(2, screen.GetNumWorldUnlocked());
        // The setter keeps the index within the unlocked worlds, so 5 becomes 1 and -3 becomes 0.
        screen.currentWorldpanelIndex = 5;
        Assert.Equal(1, screen.currentWorldpanelIndex);
        screen.currentWorldpanelIndex = -3;
        Assert.Equal(0, screen.currentWorldpanelIndex);
    }

    [Fact]
    public void RobotStatsAreSavedLoadedAndDeleted()
    {
        // A new RobotStats with the same id reads back what Save wrote. After Delete, or with an
        // empty file, it starts at 0 tries.
        new RobotStats("d", "Deal") { tries = 3, wins = 2, movesToWin = 40 }.Save();
        var loaded = new RobotStats("d", "Deal");
        Assert.Equal((3, 2, 40), (loaded.tries, loaded.wins, loaded.movesToWin));

        loaded.Delete();
        Assert.Equal(0, new RobotStats("d", "Deal").tries);
        File.WriteAllText(Path.Combine(dataPath, "RobotData_d.ioio"), "");
        Assert.Equal(0, new RobotStats("d", "Deal").tries);
    }

    /// <summary>
    /// TransferList names the source field. The default replaces the target list, false appends to
    /// it, and an unknown field name leaves the target null.
    /// </summary>
    class Holder
    {
        public List<int> source = new List<int> { 1, 2 };
        [TransferList("source")] public ListOfInt replaced;
        [TransferList("source", false)] public ListOfInt appended = new ListOfInt();
        [TransferList("missing")] public ListOfInt unknown;
    }

    [Fact]
    public void ListHelpersWrapMoveAndTransfer()
    {
        var list = new List<string> { "A", "B", "C", "D" };
        Assert.Same(list, list.As().List);
        // As wraps the very same list, and Move(1, 3) takes B out and puts it at index 3.
        Assert.Equal(new[] { "A", "C", "D", "B" }, list.Move(1, 3));

        var holder = new Holder();
        holder.appended.Add(9);
        ListSerializationHelper.TransferLists(holder);
        Assert.Equal(new[] { 1, 2 }, holder.replaced);
        Assert.Equal(new[] { 9, 1, 2 }, holder.appended);
        Assert.Null(holder.unknown);

        Example example = new GameObject("Example").AddComponent<Example>();
        example.list2 = new Example.ExampleChildList { new ExampleChild { name = "a" }, new ExampleChild { name = "b" } };
        // Move also works on the example's child list. The Reorderable attribute on list2 names
        // layerMask as the element name and allows add, remove and drag.
        example.list2.Move(0, 1);
        Assert.Equal("b", example.list2[0].name);
        var reorderable = typeof(Example).GetField("list2").GetCustomAttribute<ReorderableAttribute>();
        Assert.Equal(("layerMask", true, true, true), (reorderable.elementNameProperty, reorderable.add, reorderable.remove, reorderable.draggable));
    }
}
