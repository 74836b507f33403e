using UnityEngine;
using System.IO;
using Game;

public class test23 : MonoBehaviour
{
    public EmojiItem dat;

    public EmojiItem item;

    [SerializeField]
    EffectsCollection _effectsCollection;

    void Start()
    {
    }

    public void Save(EmojiItem item)
    {
        string data = JsonUtility.ToJson(item);
        // Written under Application.persistentDataPath with the same name that Load reads back.
        File.WriteAllText(Application.persistentDataPath + "/Filename.txt", data);
    }

    public void Load()
    {
        // A fresh instance is made on each load; JsonUtility cannot construct a ScriptableObject
        // itself, so FromJsonOverwrite fills it instead.
        item = ScriptableObject.CreateInstance<EmojiItem>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.persistentDataPath + "/Filename.txt"), item);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            Load();
        } 
    }
}
