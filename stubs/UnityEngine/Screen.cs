// Stand-in for the Unity engine (UnityEngine): Screen (a 1280x720 screen unless the host sets the resolution).
namespace UnityEngine
{
    public static class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        // SleepTimeout.SystemSetting (-2) until set.
        public static int sleepTimeout = -2;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
        }
    }
}
