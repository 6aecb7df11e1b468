using System;

/// <summary>
/// Binds live input to one animatable and gives the target that the input asks for.
/// </summary>
public interface ILiveControlMap
{
    IAnimatable animatable { get; }
    bool DeviceConnected { get; }
    bool Live { get; }
    ILiveControlMap Clone();
    void InitAsRestored();
    IAnimatableDriverTarget GetTarget();
    void HandleDeviceStateChanged();
    void BeginSignalOnInput(Action onInput);
    void EndSignalOnInput();
}
