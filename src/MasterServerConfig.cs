/*
 * Holds server settings such as worlds, update timing and rate-me options as an editable asset; a
 * context-menu command writes them as JSON into the streaming assets folder and to the console.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
[CreateAssetMenu(menuName = "MasterServerConfig", fileName = "MasterServerConfig")]
public class MasterServerConfig : ScriptableObject
{
    [SerializeField] public string LetestAndroidURL = "";
    [SerializeField] public string ClientVersion;
    [SerializeField] public bool UpdateServer;
    [SerializeField] public int SecondUpdateServer = 60;
    [SerializeField] public bool RateMeShow;
    [SerializeField] public int RateMeIdMissionShow = -2084274553;
    [SerializeField] public List<WorldData> Worlds;
    [System.Serializable]
    public struct WorldData
    {
        public string Id;
        public int MaxUsers;
        public bool On;
    }
    [ContextMenu("Extract to file json")]
    public void ExtractData()
    {
        // JsonUtility writes the public serialized fields, and it includes the Worlds list because
        // WorldData is marked serializable.
        string output = JsonUtility.ToJson(this);
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "MasterServerConfig.json"), output);
        Debug.Log(output);
    }
}
