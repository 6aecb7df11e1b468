namespace Bottango.Scripts.UI
{
    /// <summary>
    /// A text field bound to a string value.
    /// </summary>
    public class StudioStringInputField : StudioInputField<string>
    {
        protected override bool TryParse(string text, out string value)
        {
            value = text;
            return true;
        }
    }
}
