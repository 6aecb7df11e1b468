/*
 * Holds a named, serializable set of control maps, one per animatable when maps are added through
 * RegisterControlMap, plus recording options such as capture behavior, pre/post recording behavior
 * and blend in/out lengths. Blend lengths are fitted against the selected animation clip's record
 * area, and when both do not fit, blend out is shrunk before blend in. Restore and device-change
 * calls are passed on to each map, and Sanitize filters out maps whose animatable is gone. Clone
 * copies the maps into a new scheme with " copy" appended to the name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using UnityEngine;

public class ControlScheme
{
    [JsonProperty]
    public string name;

    [JsonProperty]
    public CaptureBehavior captureBehavior;

    [JsonProperty]
    private PrePostRecordingBehavior prePostRecordingBehavior = PrePostRecordingBehavior.PlayAnimation; //we default to PlayAnimation so it defaults to previous behavior
    /// <summary>
    /// The stored behavior applies only when blending is off; with blendInOut true the scheme
    /// always reports PlayAnimation.
    /// </summary>
    [JsonIgnore]
    public PrePostRecordingBehavior SchemePrePostRecordingBehavior => blendInOut ? PrePostRecordingBehavior.PlayAnimation : prePostRecordingBehavior;

    [JsonProperty]
    public bool blendInOut = true;
    /// <summary>
    /// Blend in and out lengths in record area frames; values below 2 are raised to 2 whenever they
    /// are read through GetBlendTime or written through SetBlendTime.
    /// </summary>
    [JsonProperty]
    private int blendInTime = 15;
    [JsonProperty]
    private int blendOutTime = 15;

    [JsonProperty]
    public bool lastSelected;

    [JsonProperty]
    protected List<ILiveControlMap> controlMaps = new List<ILiveControlMap>();

    public ControlScheme(string name)
    {
        this.name = name;
        controlMaps = new List<ILiveControlMap>();
    }

    public void SetPrePostRecordingBehavior(PrePostRecordingBehavior behavior)
    {
        prePostRecordingBehavior = behavior;
    }

    internal bool Sanitize(List<Part> allParts)
    {
        List<ILiveControlMap> controlsToRemove = new List<ILiveControlMap>();

        foreach (ILiveControlMap controlMap in controlMaps)
        {
            // A map is dropped when its animatable is null, or when it is a Part missing from the
            // supplied list; non-Part animatables are kept as long as they are not null.
            if (controlMap.animatable == null || (controlMap.animatable is Part && !allParts.Contains(controlMap.animatable as Part)))
            {
                controlsToRemove.Add(controlMap);
                LogManager.Instance.Log("WARN sanitize scheme " + name);
            }
        }

        // Removal happens in a second pass because the list cannot change while it is being
        // enumerated.
        foreach (ILiveControlMap controlMapToRemove in controlsToRemove)
        {
            controlMaps.Remove(controlMapToRemove);
        }

        // True tells the caller the scheme was changed.
        return controlsToRemove.Count > 0;
    }

    public Vector2Int? GetBlendTime() {
        int recordAreaStart = AnimationManager.Instance.selectedAnimationClip.recordAreaStart;
        int recordAreaEnd = AnimationManager.Instance.selectedAnimationClip.recordAreaEnd;
        int availableTime = recordAreaEnd - recordAreaStart;
        // Spans of 4 or fewer frames return null, so blending is not applied to them.
        if (availableTime <= 4) return null;

        Vector2Int blendTimes = new Vector2Int(blendInTime, blendOutTime);
        if (blendTimes.x < 2) blendTimes.x = 2;
        if (blendTimes.y < 2) blendTimes.y = 2;

        //get the final input frame + 2, and the first output frame
        if (recordAreaStart + blendTimes.x > recordAreaEnd - blendTimes.y - 2) {
            int overlap = (recordAreaStart + blendTimes.x) - (recordAreaEnd - blendTimes.y - 2);
            if (blendTimes.y > 2) {
                if (blendTimes.y - overlap < 2) {
                    overlap -= (blendTimes.y - 2);
                    blendTimes.y = 2;
                } else {
                    blendTimes.y = blendTimes.y - overlap;
                    overlap = 0;
                }
            }
            if (overlap > 0) {
                if (blendTimes.x - overlap < 2) {
                    return null;
                } else {
                    blendTimes.x = blendTimes.x - overlap;
                }
            } else {
                // Reached when shrinking blend out alone removed all of the overlap.
                return blendTimes;
            }
        }

        return blendTimes;
    }

    private void SetBlendTime(Vector2Int val, bool prioritizeIn) {
        if (val.x < 2) val.x = 2;
        if (val.y < 2) val.y = 2;

        int recordAreaStart = AnimationManager.Instance.selectedAnimationClip.recordAreaStart;
        int recordAreaEnd = AnimationManager.Instance.selectedAnimationClip.recordAreaEnd;

        //get the final input frame + 2, and the first output frame
        if (recordAreaStart + val.x >= recordAreaEnd - val.y - 2) {
            if (prioritizeIn) {
                //if we have to limit, limit the blend out
                int minimumInFrame = recordAreaStart + val.x + 2;
                val.y = recordAreaEnd - minimumInFrame;
            } else {
                //if we have to limit, limit the blend in
                int maximumOutFrame = recordAreaEnd - val.y - 2;
                val.x = maximumOutFrame - recordAreaStart;
            }
        }

        blendInTime = val.x;
        blendOutTime = val.y;
    }

    public void SetBlendInTime(int val) {
        var blendTime = GetBlendTime();
        // The other side is taken from the currently fitted times; when nothing fits, it starts at
        // 0 and SetBlendTime raises it to 2.
        int outTime = blendTime == null ? 0 : blendTime.Value.y;
        SetBlendTime(new Vector2Int(val, outTime), true);
    }

    public void SetBlendOutTime(int val) {
        var blendTime = GetBlendTime();
        int inTime = blendTime == null ? 0 : blendTime.Value.x;
        SetBlendTime(new Vector2Int(inTime, val), false);
    }

    public ControlScheme()
    {

    }

    /// <summary>
    /// Called after a ControlScheme is deserialized via Newtonsoft.Json. This reinitilizes the connections from Unity to the parts, as well as the inputactions.
    /// </summary>
    public void InitAsRestored()
    {
        foreach (ILiveControlMap controlMap in controlMaps)
        {
            controlMap.InitAsRestored();
        }
    }

    public void RegisterControlMap(ILiveControlMap controlMap, int? indexOverride = null)
    {
        // Any existing map for the same animatable is removed first, so each animatable keeps a
        // single map; an index override is applied to the list after that removal.
        if (GetControlMapForAnimatable(controlMap.animatable) != null)
        {
            DeregisterControlMap(controlMap.animatable);
        }


        if (indexOverride == null)
        {
            controlMaps.Add(controlMap);
        }
        else
        {
            controlMaps.Insert(indexOverride.Value, controlMap);
        }
    }

    public void DeregisterControlMap(IAnimatable animatable)
    {
        ILiveControlMap control = GetControlMapForAnimatable(animatable);
        if(control != null)
        {
            controlMaps.Remove(control);
        }
    }

    public void DeregisterControlMap(ILiveControlMap map)
    {
        if(controlMaps.Contains(map))
        {
            controlMaps.Remove(map);
        }
    }

    /// <summary>
    /// Compares by reference and returns the first match, or null when none matches.
    /// </summary>
    public ILiveControlMap GetControlMapForAnimatable(IAnimatable animatable)
    {
        foreach (ILiveControlMap controlMap in controlMaps)
        {
            if(controlMap.animatable == animatable)
            {
                return controlMap;
            }
        }
        return null;
    }

    public int GetIndexOfControlmap(ILiveControlMap map)
    {
        if(controlMaps.Contains(map))
        {
            return controlMaps.IndexOf(map);
        }
        return -1;
    }

    public List<ILiveControlMap> GetControlMaps(bool includeNonLiveMaps)
    {
        // A new list is returned each time, so callers can change it without touching the scheme's
        // own list.
        List<ILiveControlMap> maps = new List<ILiveControlMap>();

        if(includeNonLiveMaps)
        {
            maps.AddRange(controlMaps);
        }
        else
        {
            foreach (ILiveControlMap controlMap in controlMaps)
            {
                if(controlMap.Live)
                {
                    maps.Add(controlMap);
                }
            }
        }
        return maps;
    }

    public List<ILiveControlMap> GetObscuredControlMaps()
    {
        List<ILiveControlMap> obscuredMaps = new List<ILiveControlMap>();

        List<ILiveControlMap> allControlMaps = GetControlMaps(true);
        List<IAnimatable> allAnimatables = PartDepot.Instance.GetAllAnimatables();

        foreach (ILiveControlMap controlMap in allControlMaps)
        {
            // First pass: maps whose animatable is obscured by any animatable in the whole part
            // depot.
            if (ObscuredAnimatableUtility.GetAnimatableThatObscuresAnimatable(controlMap.animatable, allAnimatables) != null)
            {
                obscuredMaps.Add(controlMap);
            }
        }

        List<IAnimatable> controlMapAnimatables = new List<IAnimatable>();
        Dictionary<IAnimatable, ILiveControlMap> animatableToControlMapDict = new Dictionary<IAnimatable, ILiveControlMap>();
        foreach (ILiveControlMap controlMap in GetControlMaps(true))
        {
            controlMapAnimatables.Add(controlMap.animatable);
            // Dictionary.Add throws on a repeated key, so this relies on the
            // one-map-per-animatable rule kept by RegisterControlMap.
            animatableToControlMapDict.Add(controlMap.animatable, controlMap);
        }

        // Second pass: among only the animatables that have control maps, those the utility
        // returns in Item2 are added as well, skipping maps already found.
        var preservedAndSiblingObscured = ObscuredAnimatableUtility.GetPreservedAnimatablesAndSiblingObscured(controlMapAnimatables);
        foreach (IAnimatable animatable in preservedAndSiblingObscured.Item2)
        {
            if (!obscuredMaps.Contains(animatableToControlMapDict[animatable]))
            {
                obscuredMaps.Add(animatableToControlMapDict[animatable]);
            }
        }

        return obscuredMaps;
    }

    public void HandleDeviceStateChange()
    {
        foreach (ILiveControlMap controlMap in controlMaps)
        {
            controlMap.HandleDeviceStateChanged();
        }
    }

    public ControlScheme Clone()
    {
        // Only the control maps are carried into the copy, each through its own Clone; the name
        // gets " copy", and the other settings keep their field defaults.
        ControlScheme cloned = new ControlScheme(name + " copy");
        foreach (ILiveControlMap controlMap in controlMaps)
        {
            ILiveControlMap clonedControlMap = controlMap.Clone();
            cloned.controlMaps.Add(clonedControlMap);
        }

        return cloned;
    }

    /// <summary>
    /// The explicit values keep saved schemes stable, since Newtonsoft.Json writes enums as numbers
    /// unless it is told otherwise.
    /// </summary>
    public enum CaptureBehavior
    {
        OnEnterRecord = 0,
        OnFirstInput = 1,
        Rehersal = 2,
    }

    public enum PrePostRecordingBehavior
    {
        ShowInput = 0,
        PlayAnimation = 1,
    }
}
