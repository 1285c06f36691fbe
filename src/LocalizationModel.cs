/// <summary>
/// The game's text is English and the keys are the English text, so a key is its own string.
/// </summary>
public class LocalizationModel : Singleton<LocalizationModel>
{
    public string GetLocalizedString(string key)
    {
        return key;
    }
}
