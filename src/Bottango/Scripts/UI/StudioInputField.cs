namespace Bottango.Scripts.UI
{
    using System;
    using JalveVio.Bottango.UI;
    using JalveVio.Core.Events;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// A text field bound to a value: it shows the got value and sets what is typed; when editing
    /// ends, the edit is registered as one undo state and OnFocusEnd runs. While paused, typing is
    /// ignored.
    /// </summary>
    public abstract class StudioInputField<T> : MonoBehaviour, IEventResponder
    {
        [SerializeField] TMP_InputField inputField;

        public event Action OnFocusEnd;

        public bool paused;

        Func<T> getValue;
        Action<T> setValue;
        Func<ICommandState> createUndoState;
        Action<ICommandState, T> setUndoNewValue;

        bool editing;
        ICommandState editUndoState;

        protected abstract bool TryParse(string text, out T value);

        protected void Awake()
        {
            inputField.onValueChanged.AddListener(HandleTyped);
            inputField.onEndEdit.AddListener(HandleEndEdit);
            EventsManager.Instance.RegisterResponder(this, true);
        }

        protected void OnDestroy()
        {
            if (EventsManager.Instance != null)
            {
                EventsManager.Instance.RegisterResponder(this, false);
            }
        }

        /// <summary>
        /// Forgets the bound value, the edit under way and the OnFocusEnd handlers, and unpauses.
        /// </summary>
        public void Clear()
        {
            paused = false;
            getValue = null;
            setValue = null;
            createUndoState = null;
            setUndoNewValue = null;
            editing = false;
            editUndoState = null;
            OnFocusEnd = null;
            inputField.SetTextWithoutNotify("");
        }

        public void Configure(Func<T> getValue, Action<T> setValue, Func<ICommandState> createUndoState, Action<ICommandState, T> setUndoNewValue)
        {
            this.getValue = getValue;
            this.setValue = setValue;
            this.createUndoState = createUndoState;
            this.setUndoNewValue = setUndoNewValue;
            ShowValue();
        }

        void ShowValue()
        {
            inputField.SetTextWithoutNotify(getValue().ToString());
        }

        void HandleTyped(string text)
        {
            if (paused || setValue == null || !TryParse(text, out T value))
            {
                return;
            }
            // The undo state is made before the first change of an edit, so it holds the old value.
            if (!editing)
            {
                editing = true;
                editUndoState = createUndoState();
            }
            setValue(value);
        }

        void HandleEndEdit(string text)
        {
            if (getValue == null)
            {
                return;
            }
            if (editUndoState != null)
            {
                setUndoNewValue(editUndoState, getValue());
                StudioUndo.Instance.RegisterCommandState(editUndoState);
            }
            editing = false;
            editUndoState = null;
            ShowValue();
            if (OnFocusEnd != null)
            {
                OnFocusEnd.Invoke();
            }
        }

        public void HandleEvent(BaseEvent baseEvent)
        {
            // Undo and redo change the value behind the field.
            if (baseEvent is UIEvent_UndoStackChanged && getValue != null && !editing)
            {
                ShowValue();
            }
        }
    }
}
