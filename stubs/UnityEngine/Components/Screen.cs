// Stand-in for Unity's Screen and Resolution (UnityEngine): a fixed list of modes; SetResolution changes the current one.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        static Resolution R(int w, int h) => new Resolution { width = w, height = h };
        /// <summary>
        /// This is a fixed list of modes, while Unity lists the modes the display reports.
        /// </summary>
        static readonly Resolution[] modes = { R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) };

        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static Resolution currentResolution { get; private set; } = R(1920, 1080);
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = R(width, height);
            fullScreen = fullscreen;
        }
    }
}
