using System.Collections.Generic;

/// <summary>
/// Several command states taken as one undo step: applied in order, reverted in reverse order.
/// </summary>
public class MultipleCommandWrapper : ICommandState
{
    public readonly List<ICommandState> commandStates;
    public readonly string name;

    public MultipleCommandWrapper(List<ICommandState> commandStates, string name)
    {
        this.commandStates = commandStates;
        this.name = name;
    }

    public void Apply()
    {
        foreach (ICommandState commandState in commandStates)
        {
            commandState.Apply();
        }
    }

    public void Revert()
    {
        for (int i = commandStates.Count - 1; i >= 0; i--)
        {
            commandStates[i].Revert();
        }
    }
}
