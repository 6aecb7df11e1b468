namespace Bottango.Scripts.UI
{
    /// <summary>
    /// A text field bound to an int value; text that is not a whole number is not set.
    /// </summary>
    public class StudioIntInputField : StudioInputField<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, out value);
        }
    }
}
