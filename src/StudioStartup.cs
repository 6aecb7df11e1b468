using BotTangoSerial;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Core.Events;
using UnityEngine;

/// <summary>
/// The first object of the studio's scene: it makes the studio's managers before any other
/// object wakes, the serial drivers with their default driver, and the new empty animation the
/// studio opens with. Each frame it runs the animation player.
/// </summary>
public class StudioStartup : MonoBehaviour
{
    [SerializeField] int newAnimationFPS = 30;
    [SerializeField] int newAnimationDurationInFrames = 300;

    private void Awake()
    {
        new EventsManager();
        new StudioUndo();
        new StudioSelectionManager();
        new LogManager();
        new PartDepot();
        new ControlSchemeManager();
        new AnimationManager().selectedAnimationClip = new BotAnimationClip("New Animation", newAnimationFPS, newAnimationDurationInFrames);
        gameObject.AddComponent<SerialCommsManager>();
    }

    private void Update()
    {
        AnimationManager.Instance.animationPlayer.Update();
    }

    private void OnDestroy()
    {
        ControlSchemeManager.Instance.Dispose();
    }
}
