/// <summary>
/// Plain container of stage, level and two display flags.
/// </summary>
public class LoadMainMenuParameters
{
    public int ActualStage;
    public int PreviousLevel;
    public bool showNextStage;
    public bool showSettings;
}
