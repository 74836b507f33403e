// Stand-in for Unity's Input: there is no keyboard, mouse or touch here. Nothing is pressed unless the host
// presses the first mouse button (a touch) with Press, which reads as pressed during the frame it is made in.
namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha9 = 57,
        A = 97
    }

    public static class Input
    {
        private static int _pressFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => button == 0 && _pressFrame == Time.frameCount;

        /// <summary>Stand-in API: a press of the first mouse button at this screen position, in the current frame.</summary>
        public static void Press(Vector3 position)
        {
            mousePosition = position;
            _pressFrame = Time.frameCount;
        }
    }
}
