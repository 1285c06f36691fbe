using System.Globalization;

public static class ScaryWizardTome
{
    /// <summary>
    /// Scores are kept in tenths of a point: 0 gives "0.0", 1234 gives "123.4", -5 gives "-0.5".
    /// </summary>
    public static string GetScoreFromInt(int score)
    {
        return (score / 10m).ToString("0.0", CultureInfo.InvariantCulture);
    }
}
