/*
 * Turns a drag into a rectangle and, on each drag step, replaces the configured selection set's
 * selection with whatever lies inside it. An item is inside when the position of any of its
 * registered view components, or of an additional box selectable's rect, falls within the
 * rectangle. Configure must run before a drag starts. Each step starts again from the selection
 * saved at drag start, so shrinking the box drops items again.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Dragging over empty space draws a box and selects what lies in it: the views registered
    /// with the selection set and the additional box selectables. With shift held the box adds to
    /// the selection.
    /// </summary>
    public class UIBoxSelection : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform box;

        private SelectionSet selectionSet;
        private readonly List<IBoxSelectable> additionalBoxSelectables = new List<IBoxSelectable>();
        private Vector2 start;
        /// <summary>
        /// Empty without shift, so the box alone decides the selection; with shift, the selection
        /// at drag start stays under whatever the box adds.
        /// </summary>
        private List<ISelectable> startSelection;

        public void Configure(SelectionSet selectionSet)
        {
            this.selectionSet = selectionSet;
        }

        public void RegisterAdditionalBoxSelectable(IBoxSelectable selectable)
        {
            additionalBoxSelectables.Add(selectable);
        }

        public void DeregestierAdditionalBoxSelectable(IBoxSelectable selectable)
        {
            additionalBoxSelectables.Remove(selectable);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            start = eventData.position;
            startSelection = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? selectionSet.GetSelection() : new List<ISelectable>();
            box.gameObject.SetActive(true);
            // Calling OnDrag at once sizes the zero-sized box and applies the selection before the
            // pointer moves.
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 min = new Vector2(Mathf.Min(start.x, eventData.position.x), Mathf.Min(start.y, eventData.position.y));
            Vector2 max = new Vector2(Mathf.Max(start.x, eventData.position.x), Mathf.Max(start.y, eventData.position.y));
            box.position = (min + max) / 2f;
            box.sizeDelta = max - min;

            // An item can be added here more than once; SetSelection keeps one copy of each.
            List<ISelectable> selection = new List<ISelectable>(startSelection);
            foreach (KeyValuePair<ISelectable, List<ISelectableView>> registered in selectionSet.GetRegisteredViews())
            {
                // Views that are not Components have no transform, so the box never reaches them.
                if (registered.Value.Exists(view => view is Component component && Covers(min, max, component.transform)))
                {
                    selection.Add(registered.Key);
                }
            }
            foreach (IBoxSelectable selectable in additionalBoxSelectables)
            {
                if (Covers(min, max, selectable.GetRectTransform()))
                {
                    selection.AddRange(selectable.GetSelectables());
                }
            }
            selectionSet.SetSelection(selection);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            box.gameObject.SetActive(false);
        }

        private static bool Covers(Vector2 min, Vector2 max, Transform target)
        {
            Vector3 position = target.position;
            // Only the transform's position is tested, not its whole rect, so a view counts as
            // inside only when that point is.
            return position.x >= min.x && position.x <= max.x && position.y >= min.y && position.y <= max.y;
        }
    }
}
