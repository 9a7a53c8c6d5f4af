/*
 * Wraps Unity's static input so that mouse position, mouse buttons and named axes can be driven by
 * code instead of the device. When ManualInputMode is set, those reads return values stored
 * through the setters. Otherwise they pass straight to UnityEngine.Input, and keys, buttons,
 * touches and mousePresent always do. The setters store at any time, so values can be staged
 * before the mode is switched on. ResetManualInput takes the live mouse position as the stored
 * one.
 */
using UnityEngine;

namespace Mimenia.SDK
{
    public static class Input
    {
        /// <summary>
        /// Checked on every read of mouse position, mouse button and axis, so flipping it changes
        /// the source for the very next call.
        /// </summary>
        public static bool ManualInputMode = false;
        /// <summary>
        /// Stored states for mouse buttons 0 to 2, read only in manual mode, where any other index
        /// throws. Elements of a new array hold the enum's first value, Down, until set.
        /// </summary>
        private static MouseState[] mouseButton = new MouseState[3];

        /// <summary>
        /// Copies the current real mouse position into the stored one, then replaces every stored
        /// button state and drops all axis values.
        /// </summary>
        public static void ResetManualInput()
        {
            _mousePosition = UnityEngine.Input.mousePosition;

            mouseButton = new MouseState[3];
            axises.Clear();
        }

        #region MousePosition

        public static bool mousePresent
        {
            get { return UnityEngine.Input.mousePresent; }
        }

        private static Vector3 _mousePosition;

        public static Vector3 mousePosition
        {
            get
            {
                if (ManualInputMode)
                    return _mousePosition;
                else
                    return UnityEngine.Input.mousePosition;
            }

            set { _mousePosition = value; }
        }
        #endregion

        #region Mouse Click
        /// <summary>
        /// Declaration order matters: GetMouseButton treats any value up to Held as pressed, so
        /// Down and Held must stay the first two members.
        /// </summary>
        public enum MouseState
        {
            Down, Held, Up, NotPressed
        }


        public static void SetMouseButton(int _button, MouseState _state)
        {
            mouseButton[_button] = _state;
        }

        public static MouseState GetMouseButtonState(int _button)
        {
            // Outside manual mode the state comes from three Unity queries. Held and pressed this
            // frame gives Down, held otherwise gives Held, released this frame gives Up, and
            // anything else gives NotPressed.
            if (ManualInputMode)
                return mouseButton[_button];
            else
                return UnityEngine.Input.GetMouseButton(_button) ? UnityEngine.Input.GetMouseButtonDown(_button) ? MouseState.Down : MouseState.Held : UnityEngine.Input.GetMouseButtonUp(_button) ? MouseState.Up : MouseState.NotPressed;
        }

        public static bool GetMouseButton(int _button)
        {
            // Down (0) and Held (1) both pass the <= Held test, while Up (2) and NotPressed (3) do
            // not.
            if (ManualInputMode)
                return mouseButton[_button] <= MouseState.Held;
            else
                return UnityEngine.Input.GetMouseButton(_button);
        }

        public static bool GetMouseButtonDown(int _button)
        {
            if (ManualInputMode)
                return mouseButton[_button] == MouseState.Down;
            else
                return UnityEngine.Input.GetMouseButtonDown(_button);
        }

        public static bool GetMouseButtonUp(int _button)
        {
            if (ManualInputMode)
                return mouseButton[_button] == MouseState.Up;
            else
                return UnityEngine.Input.GetMouseButtonUp(_button);
        }
        #endregion

        #region Keys
        public static bool anyKeyDown
        {
            get { return UnityEngine.Input.anyKeyDown; }
        }

        public static bool GetKey(KeyCode _code)
        {
            return UnityEngine.Input.GetKey(_code);
        }

        public static bool GetKey(string _key)
        {
            return UnityEngine.Input.GetKey(_key);
        }

        public static bool GetKeyUp(KeyCode _code)
        {
            return UnityEngine.Input.GetKeyUp(_code);
        }

        public static bool GetKeyUp(string _key)
        {
            return UnityEngine.Input.GetKeyUp(_key);
        }

        public static bool GetKeyDown(KeyCode _code)
        {
            return UnityEngine.Input.GetKeyDown(_code);
        }

        public static bool GetKeyDown(string _key)
        {
            return UnityEngine.Input.GetKeyDown(_key);
        }

        public static bool GetButton(string _key)
        {
            return UnityEngine.Input.GetButton(_key);
        }

        public static bool GetButtonUp(string _key)
        {
            return UnityEngine.Input.GetButtonUp(_key);
        }

        public static bool GetButtonDown(string _key)
        {
            return UnityEngine.Input.GetButtonDown(_key);
        }
        #endregion

        #region Touch
        public static int touchCount
        {
            get { return UnityEngine.Input.touchCount; }
        }

        public static Touch GetTouch(int _index)
        {
            return UnityEngine.Input.GetTouch(_index);
        }
        #endregion

        #region Axises
        /// <summary>
        /// Axis values for manual mode, keyed by axis name and emptied by ResetManualInput.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, float> axises = new System.Collections.Generic.Dictionary<string, float>();
        public static void SetAxis(string _axisName, float _value)
        {
            axises.Replace(_axisName, _value);
        }

        public static float GetAxis(string _axisName)
        {
            // In manual mode GetAxis and GetAxisRaw return the same stored value, with no
            // smoothing between frames.
            if (ManualInputMode)
                return axises.GetOrDefault(_axisName);
            else
                return UnityEngine.Input.GetAxis(_axisName);

        }

        public static float GetAxisRaw(string _axisName)
        {
            if (ManualInputMode)
                return axises.GetOrDefault(_axisName);
            else
                return UnityEngine.Input.GetAxisRaw(_axisName);
        }
        #endregion
    }
}
