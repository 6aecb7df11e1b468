using System.Reflection;
using JalveVio.Bottango.Articulation;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The studio's scene as the start builds it, woken and run a few frames by the stand-in.
/// </summary>
public class StartTests : StudioScene
{
    [Fact]
    public void TheStudioStartsWithTheDefaultDriverAndANewEmptyAnimation()
    {
        root.SetActive(true);
        for (int i = 0; i < 5; i++)
        {
            // The first frame sends Start to each live behaviour; later frames only send Update.
            StandInHost.RunFrame(0.02f);
        }
        Assert.Equal("Default Driver", Assert.Single(cellParent.gameObject.GetComponentsInChildren<HardwareMenuDriverCell>(true)).controllerName.text);
        // statusText is a non-public instance field, so it is read through reflection.
        TextMeshProUGUI status = (TextMeshProUGUI)details.GetType().GetField("statusText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(details);
        Assert.StartsWith("      Not Live.", status.text);
        BotAnimationClip clip = AnimationManager.Instance.selectedAnimationClip;
        Assert.Equal(("New Animation", 30, 300, 0), (clip.name, clip.FPS, clip.durationInFrames, clip.animationTracks.Count));
    }
}
