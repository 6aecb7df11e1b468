/// <summary>
/// The saved settings of a live control axis; they outlive the axis across device changes.
/// </summary>
public interface ILiveControlAxisSerializedConfiguration
{
    ILiveControlAxisSerializedConfiguration Clone();
    int GetNumberOfDisconnectedBindings();
    string GetBindingDescription(int binding);
}
