/// <summary>
/// Codes passed to IGameAnalytics.Error.
/// </summary>
public static class Errors
{
    public const int Loaded = 1;
}
