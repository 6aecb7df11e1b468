using System;
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the project's control schemes and lets their maps follow input devices as they come and go.
/// </summary>
public class ControlSchemeManager : IDisposable
{
    public static ControlSchemeManager Instance { get; private set; }

    public List<ControlScheme> controlSchemes = new List<ControlScheme>();

    public ControlSchemeManager()
    {
        Instance = this;
        InputSystem.onDeviceChange += HandleDeviceChange;
    }

    /// <summary>
    /// Drops from every scheme the maps whose part is no longer in the project.
    /// </summary>
    public void SanitizeControlSchemes()
    {
        List<Part> allParts = new List<Part>();
        foreach (IAnimatable animatable in PartDepot.Instance.GetAllAnimatables())
        {
            if (animatable is Part)
            {
                allParts.Add(animatable as Part);
            }
        }
        foreach (ControlScheme scheme in controlSchemes)
        {
            scheme.Sanitize(allParts);
        }
    }

    private void HandleDeviceChange(InputDevice device, InputDeviceChange change)
    {
        foreach (ControlScheme scheme in controlSchemes)
        {
            scheme.HandleDeviceStateChange();
        }
    }

    public void Dispose()
    {
        InputSystem.onDeviceChange -= HandleDeviceChange;
    }
}
