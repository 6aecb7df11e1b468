namespace JalveVio.Bottango
{
    /// <summary>
    /// A view of a selectable, told by its SelectionSet when the item is selected or unselected.
    /// </summary>
    public interface ISelectableView
    {
        void SetViewSelected();
        void SetViewUnselected();
    }
}
