// Stand-in for the Galnefen framework's platform state (framework not available here): which input device is in use
// (set by the host; a mouse by default) and the screen-size change event.
using System;

namespace Galnefen
{
    public static class PlatformState
    {
        public static bool isUsingMouse = true;
        public static bool isUsingGamepad;

        public static event Action onChangeScreenSize;
    }
}
