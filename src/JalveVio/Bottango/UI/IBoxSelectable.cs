namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Something a box selection selects beside the selection set's own views: the selectables it
    /// stands for, when its rect lies in the box.
    /// </summary>
    public interface IBoxSelectable
    {
        RectTransform GetRectTransform();
        List<ISelectable> GetSelectables();
    }
}
