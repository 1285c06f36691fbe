// Stand-in for Unity's QualitySettings, AnisotropicFiltering, ShadowProjection and ShadowResolution (UnityEngine): keeps the values set.
namespace UnityEngine
{
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 5;

        public static string[] names => (string[])levels.Clone();
        public static int antiAliasing { get; set; } = 2;
        public static int vSyncCount { get; set; } = 1;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.VeryHigh;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.ForceEnable;

        public static int GetQualityLevel() => level;

        // Like Unity, a level brings its own preset for the settings above (shadow projection stays).
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // The presets below are fixed in code, while Unity takes each level's values from the
            // project's quality settings.
            level = System.Math.Clamp(index, 0, levels.Length - 1);
            antiAliasing = level >= 4 ? 2 : 0;
            vSyncCount = level >= 2 ? 1 : 0;
            shadowResolution = level <= 1 ? ShadowResolution.Low : level <= 3 ? ShadowResolution.Medium : (ShadowResolution)(level - 2);
            anisotropicFiltering = level <= 1 ? AnisotropicFiltering.Disable : level <= 3 ? AnisotropicFiltering.Enable : AnisotropicFiltering.ForceEnable;
        }
    }
}
