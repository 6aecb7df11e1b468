/*
 * Makes a tangent handle draggable. It converts each pointer position into the container's local
 * space and forwards the begin, move and end of a drag to the graph view, passing its keyframe and
 * side when the drag begins. The view then works out the new tangent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class KeyframeHandle : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    public JalveVio.Bottango.Articulation.BotKeyframe keyframe;
    public bool inTangent;

    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private AnimationKeyframesView_Graph graphView;

    public void OnBeginDrag(PointerEventData eventData) 
    {
        Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localPosition);
        graphView.HandleHandleDragBegun(keyframe, inTangent, localPosition);
    }
    public void OnDrag(PointerEventData eventData) 
    {
        Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localPosition);
        graphView.HandleHandleDragged(localPosition);
    }
    public void OnEndDrag(PointerEventData eventData) 
    {
        graphView.HandleHandleDragEnded();
    }
    /// <summary>
    /// The empty body leaves Unity's default drag-threshold behaviour unchanged.
    /// </summary>
    public void OnInitializePotentialDrag(PointerEventData eventData) 
    {
    }
    /// <summary>
    /// Having a pointer-down handler here, even an empty one, means Unity's event system delivers
    /// the press to this object rather than to a parent's handler.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {

    }
}
