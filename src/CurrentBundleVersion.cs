/// <summary>
/// The build's bundle version, shown in the menus and sent when entering a world.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = UnityEngine.Application.version;
}
