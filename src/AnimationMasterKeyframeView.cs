/*
 * Draws one marker on the master keyframe row that stands for every monitored track's keyframe at
 * one frame; AnimationMasterKeyframesView creates, places and maps it back to its frame. Clicks go
 * to that parent along with which modifier keys are held, and the parent sends the selected look
 * back through SetSelected. A drag is handed to KeyframeDragHandler, this instance is hidden and a
 * fresh marker takes its frame, and the dragged instance destroys itself when the drag ends.
 */
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.ProjectExtensions;
using JalveVio.Bottango.UI;
using JalveVio.Core.Transitionable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnimationMasterKeyframeView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IBoxSelectable
{
    [SerializeField] AnimationMasterKeyframesView masterKeyframesView;
    [SerializeField] TransitionableObject selectedTransition;
    [SerializeField] Image selectedImageAlt;
    [SerializeField] Sprite selectedSprite;
    [SerializeField] Sprite unselectedSprite; 


    [SerializeField] RectTransform container;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] UIBoxSelection boxSelection;

    /// <summary>
    /// Set only by Configure, so OnDestroy deregisters from box selection only when a registration
    /// took place.
    /// </summary>
    private bool configured = false;

    public void Configure()
    {
        boxSelection.RegisterAdditionalBoxSelectable(this);
        configured = true;
    }

    private void OnDestroy()
    {
        if (configured)
        {
            boxSelection.DeregestierAdditionalBoxSelectable(this);
        }
    }


    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        //remove from box selectables because we're moving ourselves and won't be able to

        boxSelection.DeregestierAdditionalBoxSelectable(this);
        Vector2 localMovePosition = Vector2.zero;
        // The null camera is what RectTransformUtility expects for a screen-space overlay canvas,
        // and OnDrag does the same conversion so all drag positions are in container space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localMovePosition);
        // The frame must be read before SetDraggedKeyframeView, because that call maps the frame
        // to a new instance and this view can no longer be found afterwards.
        KeyframeDragHandler.Instance.HandleDragStart(localMovePosition, false, masterKeyframesView.GetFrameForView(this));
        // Alpha is zeroed instead of deactivating the object, because an inactive object would
        // stop getting OnDrag and OnEndDrag.
        canvasGroup.alpha = 0f;
        masterKeyframesView.SetDraggedKeyframeView(this);

    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 localMovePosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localMovePosition);
        KeyframeDragHandler.Instance.HandleDrag(localMovePosition);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        KeyframeDragHandler.Instance.HandleDragEnd();
        // The parent already maps this frame to the replacement made at drag start, so this
        // instance is no longer needed.
        Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Shift wins when Shift and Ctrl or Command are both held; Shift adds, Ctrl or Command
        // toggles, and no modifier makes a single selection.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            masterKeyframesView.HandleMasterKeyframeMouseDown(this, true, false);
        }
        else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
        {
            masterKeyframesView.HandleMasterKeyframeMouseDown(this, false, true);
        }
        else
        {
            masterKeyframesView.HandleMasterKeyframeMouseDown(this, false, false);
        }
    }

    public void SetSelected(bool selected)
    {
        if(selectedImageAlt != null)
        {
            selectedImageAlt.sprite = selected ? selectedSprite : unselectedSprite;
        }
        else if (selected)
        {
            selectedTransition.Show();
        }
        else
        {
            selectedTransition.IgnoreNextSetInactive();
            selectedTransition.Hide();
        }
    }

    public RectTransform GetRectTransform()
    {
        return this.transform as RectTransform;
    }

    /// <summary>
    /// Box selection gets the keyframe from each track at this marker's frame, so all of them are
    /// selected together.
    /// </summary>
    public List<ISelectable> GetSelectables()
    {
        List<BotKeyframe> keyframes = masterKeyframesView.GetBotKeyframesForView(this);
        List<ISelectable> selectables = new List<ISelectable>();
        foreach(BotKeyframe keyframe in keyframes)
        {
            selectables.Add(keyframe);
        }
        return selectables;
    }
}
