/*
 * Stand-in for the Unity engine's Input (plain, no rendering): keys come from the host
 * (EngineLoop.PressKey) and count as pressed, down and up during the next frame only; there are
 * no touches.
 */
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        C = 99,
        UpArrow = 273,
        DownArrow = 274
    }

    public enum TouchPhase
    {
        Moved = 1,
        Stationary = 2
    }

    public struct Touch
    {
        public TouchPhase phase { get; }
    }

    public class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return EngineLoop.IsKeyActive(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return EngineLoop.IsKeyActive(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return EngineLoop.IsKeyActive(key);
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }
    }
}
