using UnityEngine;

/// <summary>
/// Loads the icons the data assets name by their Resources path.
/// </summary>
public static class ResourceFactory
{
    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
