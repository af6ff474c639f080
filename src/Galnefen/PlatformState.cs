using System;

namespace Galnefen
{
    // Which input device the player is using, and screen size changes. The host sets the device.
    public static class PlatformState
    {
        public static bool isUsingMouse;
        public static bool isUsingGamepad;

        public static event Action onChangeScreenSize;
    }
}
