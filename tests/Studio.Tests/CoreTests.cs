/*
 * Checks StudioUndo: registering a command after an undo drops the redo side, and
 * MultipleCommandWrapper can be nested. A wrapper applies its children in order and reverts them
 * in reverse, and StudioUndo searches inside it by type. Each test makes new EventsManager and
 * StudioUndo objects and reaches the undo stack through StudioUndo.Instance.
 */
using System.Collections.Generic;
using JalveVio.Core.Events;
using Xunit;

public class CoreTests
{
    public CoreTests()
    {
        new EventsManager();
        new StudioUndo();
    }

    /// <summary>
    /// Logs every Apply and Revert with its name, so tests can assert the exact order of calls.
    /// </summary>
    private class RecordingState : ICommandState
    {
        private readonly List<string> log;
        private readonly string name;

        public RecordingState(List<string> log, string name)
        {
            this.log = log;
            this.name = name;
        }

        public void Apply() => log.Add("apply " + name);
        public void Revert() => log.Add("revert " + name);
    }

    [Fact]
    public void RegisteringAfterUndoDropsTheRedoSide()
    {
        List<string> log = new List<string>();
        StudioUndo.Instance.RegisterCommandState(new RecordingState(log, "a"));
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.RegisterCommandState(new RecordingState(log, "b"));

        // The redo does nothing after b was registered. The log holds only a's revert, which also
        // shows that registering a state does not apply it.
        StudioUndo.Instance.Redo();

        Assert.Equal(new[] { "revert a" }, log);
    }

    [Fact]
    public void NestedWrappersApplyInOrderRevertInReverseAndAreSearched()
    {
        List<string> log = new List<string>();
        RecordingState inner = new RecordingState(log, "b");
        MultipleCommandWrapper wrapper = new MultipleCommandWrapper(new List<ICommandState>()
        {
            new RecordingState(log, "a"),
            new MultipleCommandWrapper(new List<ICommandState>() { inner, new RecordingState(log, "c") }, "inner"),
        }, "outer");
        StudioUndo.Instance.RegisterCommandState(wrapper);

        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Redo();

        // Undo reverts the inner wrapper's children in reverse as well (c before b), then a. Redo
        // applies a, b, c.
        Assert.Equal(new[] { "revert c", "revert b", "revert a", "apply a", "apply b", "apply c" }, log);
        Assert.True(StudioUndo.CommandStateIsOrContainsType<RecordingState>(wrapper));
        // The search goes into the nested wrapper and finds all three states, not just the two
        // direct children.
        Assert.Equal(3, StudioUndo.GetCommandStates<RecordingState>(wrapper).Count);
        // An empty wrapper is not reported as containing the type.
        Assert.False(StudioUndo.CommandStateIsOrContainsType<RecordingState>(new MultipleCommandWrapper(new List<ICommandState>(), "empty")));
    }
}
