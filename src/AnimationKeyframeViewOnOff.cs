/*
 * Shows an on/off keyframe with one of two sprite pairs, chosen from the keyframe's on value at
 * the moment the sprite is set. The selection state is remembered locally, so UpdateColor can
 * reapply the right sprite, for example after the on value has changed.
 */
using System.ComponentModel.Design;
using UnityEngine;

public class AnimationKeyframeViewOnOff : AnimationKeyframeView
{
    [SerializeField]
    private Color onColor = Color.black;
    [SerializeField]
    private Color offColor = Color.black;


    [SerializeField]
    private Sprite offSelectedSprite;
    [SerializeField]
    private Sprite offUnselectedSprite;

    /// <summary>
    /// Only SetViewSelected and SetViewUnselected set this flag; it starts false.
    /// </summary>
    private bool selected = false;

    public override void UpdateColor()
    {
        base.UpdateColor();
        if (selected)
        {
            SetViewSelected();
        }
        else
        {
            SetViewUnselected();
        }
    }

    public override void SetViewSelected()
    {
        keyframeImage.sprite = (keyframe as JalveVio.Bottango.Articulation.OnOffKeyframe).on ? selectedSprite : offSelectedSprite;
        selected = true;
    }

    public override void SetViewUnselected()
    {
        keyframeImage.sprite = (keyframe as JalveVio.Bottango.Articulation.OnOffKeyframe).on ? unselectedSprite : offUnselectedSprite;
        selected = false;
    }
}
