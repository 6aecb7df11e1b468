using System.Collections.Generic;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;

/// <summary>
/// The studio's undo and redo stacks. Every change to the stacks sends UIEvent_UndoStackChanged
/// with the state concerned.
/// </summary>
public class StudioUndo
{
    public static StudioUndo Instance { get; private set; }

    private readonly List<ICommandState> undoStack = new List<ICommandState>();
    private readonly List<ICommandState> redoStack = new List<ICommandState>();

    public StudioUndo()
    {
        Instance = this;
    }

    /// <summary>
    /// The state is already applied when it is registered; the redo side is dropped.
    /// </summary>
    public void RegisterCommandState(ICommandState commandState)
    {
        undoStack.Add(commandState);
        redoStack.Clear();
        SendStackChanged(commandState, UIEvent_UndoStackChanged.StackChangeType.CommandIssued);
    }

    public void Undo()
    {
        if (undoStack.Count == 0)
        {
            return;
        }
        ICommandState commandState = undoStack[undoStack.Count - 1];
        undoStack.RemoveAt(undoStack.Count - 1);
        commandState.Revert();
        redoStack.Add(commandState);
        SendStackChanged(commandState, UIEvent_UndoStackChanged.StackChangeType.Revert);
    }

    public void Redo()
    {
        if (redoStack.Count == 0)
        {
            return;
        }
        ICommandState commandState = redoStack[redoStack.Count - 1];
        redoStack.RemoveAt(redoStack.Count - 1);
        commandState.Apply();
        undoStack.Add(commandState);
        SendStackChanged(commandState, UIEvent_UndoStackChanged.StackChangeType.Apply);
    }

    private void SendStackChanged(ICommandState commandState, UIEvent_UndoStackChanged.StackChangeType stackChangeType)
    {
        EventsManager.Instance.SendEvent(new UIEvent_UndoStackChanged(commandState, stackChangeType));
    }

    public static bool CommandStateIsOrContainsType<T>(ICommandState commandState)
    {
        return GetCommandStates<T>(commandState).Count > 0;
    }

    /// <summary>
    /// The state itself when it is a T, and every T inside nested MultipleCommandWrappers.
    /// </summary>
    public static List<T> GetCommandStates<T>(ICommandState commandState)
    {
        List<T> found = new List<T>();
        if (commandState is T typedState)
        {
            found.Add(typedState);
        }
        if (commandState is MultipleCommandWrapper wrapper)
        {
            foreach (ICommandState innerState in wrapper.commandStates)
            {
                found.AddRange(GetCommandStates<T>(innerState));
            }
        }
        return found;
    }
}
