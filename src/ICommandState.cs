/// <summary>
/// One undoable step. It is registered already applied; Revert takes it back and Apply does it
/// again.
/// </summary>
public interface ICommandState
{
    void Apply();
    void Revert();
}
