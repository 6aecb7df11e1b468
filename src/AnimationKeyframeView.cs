/*
 * Displays one animation keyframe as a UI element: it swaps sprites to show selection, tints
 * images with the track's primary colour, marks keyframes on invalid tracks, and turns pointer
 * input into selection changes or drags passed to KeyframeDragHandler. Configure stores the
 * keyframe and refreshes the sprite and colour. Awaken registers the view with the keyframe
 * selection set under that keyframe, so it uses whatever keyframe Configure last stored. Sleep,
 * Destroy and OnDestroy deregister it again. Subclasses override the virtual hooks to change how
 * the keyframe is drawn, positioned or expanded.
 */
using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnimationKeyframeView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, ISelectableView
{
    [SerializeField]
    protected AnimationPanel animationPanel;

    [SerializeField]
    protected RectTransform container;

    [SerializeField]
    protected List<Image> trackColorizeImages;

    [SerializeField]
    protected AnimationTrackColors colors;

    [SerializeField]
    protected Color invalidColor;

    [SerializeField]
    protected Color validColor;

    [SerializeField]
    protected Image keyframeImage;

    [SerializeField]
    protected Sprite selectedSprite;
    [SerializeField]
    protected Sprite unselectedSprite;
    
    [SerializeField]
    protected CanvasGroup cullCanvasGroup;


    /// <summary>
    /// Only Configure assigns this, so every registration, colour lookup and drag reads the
    /// keyframe from the most recent Configure call.
    /// </summary>
    public BotKeyframe keyframe { get; private set; }

    /// <summary>
    /// The base class only records this value and never moves the transform with it; the audio
    /// subclass reads it when it applies vertical expansion.
    /// </summary>
    protected Vector2 targetAnchoredPosition;
    public void Awaken()
    {
        // After registering, the sprite and tint are refreshed straight away so the view matches
        // the current selection and track colour.
        StudioSelectionManager.Instance.KeyframeSelectionSet.RegisterSelectableView(keyframe, this);
        UpdateSelected();
        UpdateColor();
    }

    public void Sleep()
    {
        // Deregistration is skipped when no selection manager instance exists.
        if (StudioSelectionManager.Instance != null)
        {
            StudioSelectionManager.Instance.KeyframeSelectionSet.DeregisterSelectableView(keyframe, this);
        }
    }

    public void Destroy()
    {
        if (StudioSelectionManager.Instance != null)
        {
            StudioSelectionManager.Instance.KeyframeSelectionSet.DeregisterSelectableView(keyframe, this);
        }
    }

    /// <summary>
    /// Unity calls this when the component is destroyed, so the view deregisters even if Sleep was
    /// never called.
    /// </summary>
    public void OnDestroy()
    {
        Destroy();
    }

    public virtual void Configure(BotKeyframe keyFrame)
    {
        keyframe = keyFrame;

        UpdateSelected();
        UpdateColor();
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 localPosition = Vector2.zero;
        // The screen point is converted into the container's local space; the null camera argument
        // is what Unity expects for a screen-space overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localPosition);

        // The starting value sent to the drag handler depends on the keyframe type: the movement
        // value for movement keyframes, 1 or 0 for on/off, 1 for triggers, and 0 for any other
        // type.
        float trackValue = 0f;

        if (keyframe is MovementKeyframe)
        {
            trackValue = (keyframe as MovementKeyframe).Movement;
        }

        if (keyframe is OnOffKeyframe)
        {
            trackValue = ((keyframe as OnOffKeyframe).on == true ? 1f : 0f);
        }

        if(keyframe is TriggerKeyframe)
        {
            trackValue = 1f;
        }
        // The audio subclass overrides this method and passes true with a value of 0 instead.
        KeyframeDragHandler.Instance.HandleDragStart(localPosition, false, keyframe.Frame, trackValue);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localPosition);
        KeyframeDragHandler.Instance.HandleDrag(localPosition);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        KeyframeDragHandler.Instance.HandleDragEnd();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The selection state is read before any change, so the Ctrl/Command toggle below acts on
        // the state at the moment of the press.
        bool couldBeDrag = StudioSelectionManager.Instance.KeyframeSelectionSet.itemIsSelected(keyframe);

        // Shift is tested first, so Shift plus Ctrl only adds. Ctrl or Command toggles this
        // keyframe. A plain click replaces the selection only when this keyframe was unselected;
        // clicking an already selected keyframe leaves the whole selection untouched.
        if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
        {
            StudioSelectionManager.Instance.KeyframeSelectionSet.AddToSelection(keyframe);
        }
        else if (Input.GetKey(KeyCode.RightControl) 
                || Input.GetKey(KeyCode.LeftControl) 
                || Input.GetKey(KeyCode.RightCommand) 
                || Input.GetKey(KeyCode.LeftCommand))
        {
            if (couldBeDrag)
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.RemoveFromSelection(keyframe);
            }
            else
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.AddToSelection(keyframe);
            }
        }
        else 
        {
            if (!couldBeDrag)
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.SetSelection(keyframe);
            }
        }
    }

    public virtual void UpdateColor()
    {
        // The colour lookup is skipped when there are no images, and each image is assigned only
        // when its colour differs, which avoids redundant writes.
        if (trackColorizeImages.Count > 0)
        {
            Color newColor = colors.GetTrackColorsForTrack(keyframe.animationTrack).primary;
            foreach (var image in trackColorizeImages)
            {
                if (image.color != newColor)
                {
                    image.color = newColor;
                }
            }
        }
    }

    /// <summary>
    /// This does nothing in the base class; the audio view overrides it to change its height.
    /// </summary>
    public virtual void SetExpanded(bool isExpanded)
    {

    }

    /// <summary>
    /// The sprite follows the shared selection set rather than a local flag.
    /// </summary>
    private void UpdateSelected()
    {
        if (StudioSelectionManager.Instance.KeyframeSelectionSet.itemIsSelected(keyframe))
        {
            SetViewSelected();
        }
        else
        {
            SetViewUnselected();
        }
    }

    public virtual void UpdatePosition(Vector2 targetAnchoredPosition)
    {
        this.targetAnchoredPosition = targetAnchoredPosition;
    }

    public virtual void SetViewSelected()
    {
        keyframeImage.sprite = selectedSprite;
    }

    public virtual void SetViewUnselected()
    {        
        keyframeImage.sprite = unselectedSprite;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public ISelectable GetSelectable()
    {
        return keyframe;
    }

    /// <summary>
    /// Only keyframeImage is tinted for validity; trackColorizeImages keep the track colour set by
    /// UpdateColor.
    /// </summary>
    public void UpdateValid(List<BotAnimationTrack> invalidTracks)
    {
        if (invalidTracks.Contains(keyframe.animationTrack))
        {
            keyframeImage.color = invalidColor;
        }
        else
        {
            keyframeImage.color = validColor;
        }
    }

    public void SetCull(bool inBounds)
    {
        // Culling changes only the alpha, so the object stays active and keeps its registration
        // while hidden.
        cullCanvasGroup.alpha = inBounds ? 1 : 0;
    }
}
