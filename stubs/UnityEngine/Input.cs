// Stand-in for Unity's Input: there is no keyboard, mouse or touch here, so nothing is ever pressed and
// the pointer stays at the screen's corner.
namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha9 = 57,
        A = 97
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => false;
    }
}
