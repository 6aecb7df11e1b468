using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using Xunit;

public class CoreTests : IEventResponder
{
    private readonly List<UIEvent_UndoStackChanged> undoEvents = new List<UIEvent_UndoStackChanged>();

    public CoreTests()
    {
        new EventsManager().RegisterResponder(this, true);
        new StudioUndo();
    }

    void IEventResponder.HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_UndoStackChanged undoEvent)
        {
            undoEvents.Add(undoEvent);
        }
    }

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
    public void UndoRevertsTopStateAndRedoReappliesItWithTheirEvents()
    {
        List<string> log = new List<string>();
        RecordingState first = new RecordingState(log, "a");
        RecordingState second = new RecordingState(log, "b");
        StudioUndo.Instance.RegisterCommandState(first);
        StudioUndo.Instance.RegisterCommandState(second);

        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Redo();
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Undo();

        Assert.Equal(new[] { "revert b", "apply b", "revert b", "revert a" }, log);
        Assert.Equal(new[]
        {
            UIEvent_UndoStackChanged.StackChangeType.CommandIssued,
            UIEvent_UndoStackChanged.StackChangeType.CommandIssued,
            UIEvent_UndoStackChanged.StackChangeType.Revert,
            UIEvent_UndoStackChanged.StackChangeType.Apply,
            UIEvent_UndoStackChanged.StackChangeType.Revert,
            UIEvent_UndoStackChanged.StackChangeType.Revert,
        }, undoEvents.ConvertAll(e => e.stackChangeType));
        Assert.Same(first, undoEvents[5].commandState);
    }

    [Fact]
    public void RegisteringAfterUndoDropsTheRedoSide()
    {
        List<string> log = new List<string>();
        StudioUndo.Instance.RegisterCommandState(new RecordingState(log, "a"));
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.RegisterCommandState(new RecordingState(log, "b"));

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

        Assert.Equal(new[] { "revert c", "revert b", "revert a", "apply a", "apply b", "apply c" }, log);
        Assert.True(StudioUndo.CommandStateIsOrContainsType<RecordingState>(wrapper));
        Assert.Equal(3, StudioUndo.GetCommandStates<RecordingState>(wrapper).Count);
        Assert.False(StudioUndo.CommandStateIsOrContainsType<RecordingState>(new MultipleCommandWrapper(new List<ICommandState>(), "empty")));
    }

    private class Item : ISelectable
    {
    }

    private class View : ISelectableView
    {
        public bool selected;
        public void SetViewSelected() => selected = true;
        public void SetViewUnselected() => selected = false;
    }

    [Fact]
    public void SelectionChangesReportTheirListsAndTellTheViews()
    {
        SelectionSet set = new StudioSelectionManager().KeyframeSelectionSet;
        Item a = new Item(), b = new Item(), c = new Item();
        View viewOfA = new View();
        set.RegisterSelectableView(a, viewOfA);
        List<(int selected, int added, int removed)> changes = new List<(int, int, int)>();
        set.onSelectionChanged += (selected, added, removed) => changes.Add((selected.Count, added.Count, removed.Count));

        set.AddToSelection(a);
        set.AddToSelection(new List<ISelectable>() { a, b });
        Assert.True(viewOfA.selected);
        set.SetSelection(c);
        Assert.False(viewOfA.selected);
        set.RemoveFromSelection(a);
        set.SetSelection(new List<ISelectable>() { c, a });
        set.DeregisterSelectableView(a, viewOfA);
        set.ClearSelection();

        Assert.True(viewOfA.selected);
        Assert.False(set.itemIsSelected(c));
        Assert.Equal(new (int, int, int)[] { (1, 1, 0), (2, 1, 0), (1, 1, 2), (2, 1, 0), (0, 0, 2) }, changes);
    }

    [Fact]
    public void EventsReachRespondersThatStayAndTheLastOfEachTypeIsKept()
    {
        List<BaseEvent> received = new List<BaseEvent>();
        Responder leaving = new Responder(null);
        Responder staying = new Responder(received.Add);
        Responder removed = new Responder(received.Add);
        leaving.onEvent = e => EventsManager.Instance.RegisterResponder(removed, false);
        EventsManager.Instance.RegisterResponder(leaving, true);
        EventsManager.Instance.RegisterResponder(removed, true);
        EventsManager.Instance.RegisterResponder(staying, true);

        Assert.Null(EventsManager.Instance.GetLastSentEvent<UIEvent_AnimationTracksIndexesChanged>());
        UIEvent_AnimationTracksIndexesChanged sent = new UIEvent_AnimationTracksIndexesChanged();
        EventsManager.Instance.SendEvent(sent);

        Assert.Equal(new BaseEvent[] { sent }, received);
        Assert.Same(sent, EventsManager.Instance.GetLastSentEvent<UIEvent_AnimationTracksIndexesChanged>());
    }

    private class Responder : IEventResponder
    {
        public System.Action<BaseEvent> onEvent;
        public Responder(System.Action<BaseEvent> onEvent) => this.onEvent = onEvent;
        public void HandleEvent(BaseEvent baseEvent) => onEvent(baseEvent);
    }
}
