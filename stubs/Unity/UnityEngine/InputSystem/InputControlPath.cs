// Stand-in for Unity's Input System InputControlPath (UnityEngine.InputSystem); not the engine.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>Control paths: "/Gamepad1/leftTrigger" names one device's control, "&lt;Gamepad&gt;/leftTrigger" any gamepad's.</summary>
    public static class InputControlPath
    {
        /// <summary>"&lt;Gamepad&gt;/leftTrigger" or "/Gamepad/leftTrigger" gives "leftTrigger [Gamepad]"; null or "" gives "".</summary>
        public static string ToHumanReadableString(string path)
        {
            string trimmed = (path ?? "").TrimStart('/');
            int slash = trimmed.IndexOf('/');
            return slash < 0 ? trimmed.Trim('<', '>') : trimmed.Substring(slash + 1) + " [" + trimmed.Substring(0, slash).Trim('<', '>') + "]";
        }

        /// <summary>Whether path is control's path, or "&lt;Layout&gt;/ctrl" with ctrl on a device of that layout or type.</summary>
        internal static bool Matches(string path, InputControl control)
        {
            const StringComparison Ignore = StringComparison.OrdinalIgnoreCase;
            if (string.IsNullOrEmpty(path) || string.Equals(path, control.path, Ignore))
            {
                return !string.IsNullOrEmpty(path);
            }
            int close = path.IndexOf(">/", StringComparison.Ordinal);
            if (!path.StartsWith("<", StringComparison.Ordinal) || close < 0 || !string.Equals(path.Substring(close + 2), control.relativePath, Ignore))
            {
                return false;
            }
            string layout = path.Substring(1, close - 1);
            for (Type type = control.device.GetType(); type != typeof(InputControl); type = type.BaseType)
            {
                if (string.Equals(type.Name, layout, Ignore))
                {
                    return true;
                }
            }
            return string.Equals(control.device.layout, layout, Ignore);
        }
    }
}
