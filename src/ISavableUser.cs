/// <summary>
/// Something whose state SaveModel stores: it hands over a SaveDict to write and gets the loaded
/// one back at start.
/// </summary>
public interface ISavableUser
{
    SaveDict GetSaveDictUser();
    void LoadSaveDictUser(SaveDict saveDict);
}
