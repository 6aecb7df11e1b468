namespace JalveVio.Core.UI
{
    using System;

    /// <summary>
    /// What a generic modal shows: a title, a body, its button and whether it can be closed.
    /// </summary>
    public class GenericModalData
    {
        public enum ButtonType
        {
            OneButton
        }

        /// <summary>
        /// What a modal button runs when it is clicked.
        /// </summary>
        public class ButtonAction
        {
            readonly Action action;

            public ButtonAction(Action action)
            {
                this.action = action;
            }

            public void Run()
            {
                action();
            }
        }

        public string titleText;
        public string bodyText;
        public ButtonType buttonType = ButtonType.OneButton;
        public bool showClose;
        public string buttonOneText = "OK";
        public ButtonAction buttonOneAction;

        public GenericModalData()
        {
        }

        /// <summary>
        /// A confirmation: its button runs buttonAction, closing it cancels.
        /// </summary>
        public GenericModalData(string titleText, string bodyText, ButtonAction buttonAction)
        {
            this.titleText = titleText;
            this.bodyText = bodyText;
            buttonOneAction = buttonAction;
            showClose = true;
        }
    }
}
