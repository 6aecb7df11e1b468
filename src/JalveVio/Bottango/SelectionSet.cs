/*
 * Keeps an ordered list of selected items and, for each item, the views that show it. Adding,
 * removing, replacing and clearing all become one list of items to add and one of items to remove,
 * which ChangeSelection applies: removals first, then additions, then view calls, then one
 * onSelectionChanged. A change that leaves the selection as it was tells no view and raises no
 * event. Views are registered apart from selection, so an item can be selected with no views, or
 * have views while unselected.
 */
namespace JalveVio.Bottango
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An ordered set of selected items. Each change tells the items' registered views and then
    /// raises onSelectionChanged with the whole selection, the newly selected and the unselected
    /// items.
    /// </summary>
    public class SelectionSet
    {
        /// <summary>
        /// The arguments are a copy of the whole selection after the change, the items that became
        /// selected, and the items that stopped being selected.
        /// </summary>
        public event Action<List<ISelectable>, List<ISelectable>, List<ISelectable>> onSelectionChanged;

        private readonly List<ISelectable> selected = new List<ISelectable>();
        /// <summary>
        /// An item's entry is dropped when its last view is deregistered, so every list held here
        /// has at least one view.
        /// </summary>
        private readonly Dictionary<ISelectable, List<ISelectableView>> views = new Dictionary<ISelectable, List<ISelectableView>>();

        public void RegisterSelectableView(ISelectable selectable, ISelectableView view)
        {
            if (!views.TryGetValue(selectable, out List<ISelectableView> itemViews))
            {
                itemViews = new List<ISelectableView>();
                views.Add(selectable, itemViews);
            }
            // Registering the same view twice for one item keeps one entry, so that view is told
            // of each change once.
            if (!itemViews.Contains(view))
            {
                itemViews.Add(view);
            }
        }

        /// <summary>
        /// A view without a selectable (a view template) has nothing registered.
        /// </summary>
        public void DeregisterSelectableView(ISelectable selectable, ISelectableView view)
        {
            // A null selectable is skipped before the lookup, because a Dictionary lookup with a
            // null key throws.
            if (selectable != null && views.TryGetValue(selectable, out List<ISelectableView> itemViews))
            {
                itemViews.Remove(view);
                if (itemViews.Count == 0)
                {
                    views.Remove(selectable);
                }
            }
        }

        public bool itemIsSelected(ISelectable selectable)
        {
            return selected.Contains(selectable);
        }

        public List<ISelectable> GetSelection()
        {
            return new List<ISelectable>(selected);
        }

        /// <summary>
        /// Every selectable that has views registered, with its views.
        /// </summary>
        public Dictionary<ISelectable, List<ISelectableView>> GetRegisteredViews()
        {
            // The dictionary is new, but the view lists in it are the same list objects this set
            // keeps.
            return new Dictionary<ISelectable, List<ISelectableView>>(views);
        }

        public void AddToSelection(ISelectable selectable)
        {
            AddToSelection(new List<ISelectable>() { selectable });
        }

        public void AddToSelection(List<ISelectable> selectables)
        {
            ChangeSelection(selectables, new List<ISelectable>());
        }

        public void RemoveFromSelection(ISelectable selectable)
        {
            RemoveFromSelection(new List<ISelectable>() { selectable });
        }

        public void RemoveFromSelection(List<ISelectable> selectables)
        {
            ChangeSelection(new List<ISelectable>(), selectables);
        }

        public void SetSelection(ISelectable selectable)
        {
            SetSelection(new List<ISelectable>() { selectable });
        }

        public void SetSelection(List<ISelectable> selectables)
        {
            // Selected items missing from the new list are removed; listed items already selected
            // are skipped by ChangeSelection and get no view call. Example: with [A, B] selected,
            // SetSelection([B, C]) removes A and adds C, leaving [B, C].
            List<ISelectable> toRemove = new List<ISelectable>();
            foreach (ISelectable item in selected)
            {
                if (!selectables.Contains(item))
                {
                    toRemove.Add(item);
                }
            }
            ChangeSelection(selectables, toRemove);
        }

        public void ClearSelection()
        {
            // A copy is passed because ChangeSelection removes from selected while looping over
            // toRemove; passing selected itself would change the list being enumerated.
            ChangeSelection(new List<ISelectable>(), new List<ISelectable>(selected));
        }

        private void ChangeSelection(List<ISelectable> toAdd, List<ISelectable> toRemove)
        {
            // Only items actually present count as unselected, so removing an unselected item
            // causes no view call and no event.
            List<ISelectable> unselected = new List<ISelectable>();
            foreach (ISelectable item in toRemove)
            {
                if (selected.Remove(item))
                {
                    unselected.Add(item);
                }
            }

            List<ISelectable> newlySelected = new List<ISelectable>();
            foreach (ISelectable item in toAdd)
            {
                // Null entries and items already selected are skipped, so an item listed twice in
                // toAdd is added once.
                if (item != null && !selected.Contains(item))
                {
                    selected.Add(item);
                    newlySelected.Add(item);
                }
            }

            if (newlySelected.Count == 0 && unselected.Count == 0)
            {
                return;
            }

            foreach (ISelectable item in unselected)
            {
                // GetViews returns a copy, so a view can deregister itself inside
                // SetViewUnselected without breaking this loop.
                foreach (ISelectableView view in GetViews(item))
                {
                    view.SetViewUnselected();
                }
            }
            foreach (ISelectable item in newlySelected)
            {
                foreach (ISelectableView view in GetViews(item))
                {
                    view.SetViewSelected();
                }
            }

            if (onSelectionChanged != null)
            {
                // The first argument is a copy, so a handler that changes the selection does not
                // change the list it was given.
                onSelectionChanged.Invoke(new List<ISelectable>(selected), newlySelected, unselected);
            }
        }

        private List<ISelectableView> GetViews(ISelectable selectable)
        {
            if (views.TryGetValue(selectable, out List<ISelectableView> itemViews))
            {
                return new List<ISelectableView>(itemViews);
            }
            return new List<ISelectableView>();
        }
    }
}
