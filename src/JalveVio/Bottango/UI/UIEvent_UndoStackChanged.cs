/*
 * Tells responders that StudioUndo's stacks changed, carrying the command state concerned and the
 * kind of change. StudioUndo sends it with CommandIssued on register, Revert on undo and Apply on
 * redo.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;

    public class UIEvent_UndoStackChanged : BaseEvent
    {
        public enum StackChangeType
        {
            CommandIssued,
            Apply,
            Revert,
            completeChange
        }

        public ICommandState commandState { get; private set; }
        public StackChangeType stackChangeType { get; private set; }

        public UIEvent_UndoStackChanged(ICommandState commandState, StackChangeType stackChangeType)
        {
            this.commandState = commandState;
            this.stackChangeType = stackChangeType;
        }
    }
}
