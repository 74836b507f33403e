/// <summary>
/// Profile keys; 7 is ProfileKeys.EndTutorial.
/// </summary>
public enum PropertyId
{
    TutorialComplete = 7
}
