namespace JalveVio.Bottango.UI
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The colours one track is drawn with.
    /// </summary>
    [Serializable]
    public class TrackColors
    {
        public Color primary;
    }
}
