/*
 * Test-screen helpers for the user id and saved settings. Generate fills the input field with a
 * new GUID in "N" form (32 hex digits, no hyphens), and ChnageId copies edits into the static
 * idUser, which stays readable after EnterGame loads FailureScene. Reset wipes PlayerPrefs and
 * then writes ENTER_LEVEL and GDPR back.
 */
using Barebones.MasterServer;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestMsfGenerateIdUser : MonoBehaviour
{
    public SceneField FailureScene;
    public TextMeshProUGUI textId;
    public TMP_InputField inputFieldId;
    public static string idUser;

    void Start()
    {

    }
    public void Reset()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.DeleteKey("TUTORIAL");
        PlayerPrefs.DeleteKey("SET_NAME");
        PlayerPrefs.DeleteKey("SHARES");
        PlayerPrefs.DeleteKey("START_TUTORIAL");
        PlayerPrefs.SetString("ENTER_LEVEL", "Level1");
        PlayerPrefs.SetInt("GDPR", 1);
    }

    public void Generate()
    {

        idUser = generateID();
        if (idUser.Length > 32)
        {
            idUser = idUser.Substring(0, 32);
        }
        inputFieldId.text = idUser;


    }

    private void Update()
    {

    }

    public void ChnageId(string value)
    {
        idUser = value;
    }

    public string generateID()
    {
        var newGuid = Guid.NewGuid().ToString("N");

        return newGuid;
    }

    public void EnterGame()
    {
        SceneManager.LoadScene(FailureScene.SceneName);
    }
}
