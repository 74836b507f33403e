// Stand-in for the Standard Assets' CrossPlatformInputManager: virtual axes whose values are set with
// SetAxis (what a joystick or the keyboard would do; the host's input) and read with GetAxis.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => _axes.TryGetValue(name, out float value) ? value : 0f;

        public static void SetAxis(string name, float value) => _axes[name] = value;
    }
}
