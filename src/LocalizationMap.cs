/// <summary>
/// Ids of specific localization rows, for GetText or LocalizedString.
/// </summary>
public class LocalizationMap
{
    public const int MainMenu_Normal = 2;
    public const int MainMenu_Hard = 3;
    public const int MainMenu_Expert = 4;
    public const int Endless_Distance = 58;
    public const int Endless_Best = 59;
    public const int Level_Level = 55;
}
