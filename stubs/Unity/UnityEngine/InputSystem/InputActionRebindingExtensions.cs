// Stand-in for Unity's Input System InputActionRebindingExtensions (UnityEngine.InputSystem); not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        /// <summary>Overrides the first binding's path (adding a binding when the action has none).</summary>
        public static void ApplyBindingOverride(this InputAction action, string newPath)
        {
            if (action.bindingList.Count == 0)
            {
                action.bindingList.Add(new InputBinding());
            }
            InputBinding binding = action.bindingList[0];
            binding.overridePath = newPath;
            action.bindingList[0] = binding;
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action) => new RebindingOperation(action);

        /// <summary>
        /// Once started, each control actuated by InputState.Change (magnitude 0.5 or more) becomes selectedControl;
        /// the OnPotentialMatch callback then decides (it calls Complete to accept), or without one the operation
        /// completes at once. Complete overrides the action's binding with the control's path.
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            private static readonly List<RebindingOperation> listening = new List<RebindingOperation>();
            private Action<RebindingOperation> onPotentialMatch, onComplete, onCancel;

            internal RebindingOperation(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }

            public InputControl selectedControl { get; private set; }

            public bool started { get; private set; }

            public RebindingOperation OnPotentialMatch(Action<RebindingOperation> callback)
            {
                onPotentialMatch = callback;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            /// <summary>Starts listening; as in Unity, the action must not be enabled.</summary>
            public RebindingOperation Start()
            {
                if (action.enabled)
                {
                    throw new InvalidOperationException("Cannot rebind action '" + action.name + "' while it is enabled");
                }
                if (!started)
                {
                    started = true;
                    listening.Add(this);
                }
                return this;
            }

            public void Complete()
            {
                if (listening.Remove(this))
                {
                    if (selectedControl != null)
                    {
                        action.ApplyBindingOverride(selectedControl.path);
                    }
                    onComplete?.Invoke(this);
                }
            }

            public void Cancel()
            {
                if (listening.Remove(this))
                {
                    onCancel?.Invoke(this);
                }
            }

            public void Dispose() => listening.Remove(this);

            internal static void OnControlChanged(InputControl control)
            {
                foreach (RebindingOperation operation in listening.ToArray())
                {
                    if (control.magnitude >= 0.5f && listening.Contains(operation))
                    {
                        operation.selectedControl = control;
                        (operation.onPotentialMatch ?? (op => op.Complete()))(operation);
                    }
                }
            }
        }
    }
}
