/*
 * Gives the administrator their controls: BeAdministrator reveals the save button,
 * GetFullBrainstormInfo asks the server for the full brainstorm JSON when gameManager.userRole is
 * set, and SaveBrainstormInfo keeps a brainstorm string in PlayerPrefs. The request needs the
 * GameManager and WS_Client that Start looks up first.
 */
using System;
using UnityEngine;

public class Administrator : MonoBehaviour
{
    private GameManager gameManager;

    private WS_Client ws;

    public GameObject saveBtn;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        ws = FindObjectOfType<WS_Client>();
    }

    public void BeAdministrator()
    {
        if (!saveBtn.activeSelf)
        {
            saveBtn.SetActive(true);
        }
    }

    public void GetFullBrainstormInfo()
    {
        if (gameManager.userRole)
        {
            DataEmit toSend = new DataEmit();
            toSend.action = "get full json";
            ws.SendData(JsonUtility.ToJson(toSend));
        }
    }

    public void SaveBrainstormInfo(string brainstormInfo)
    {
        PlayerPrefs.SetString("brainstorm QUADARIA", brainstormInfo);
        PlayerPrefs.Save();
    }
    
    [Serializable]
    private class DataObjectWrapper
    {
        public NewNoteProperties[] dataObjects;
    }
    
    /// <summary>
    /// JsonUtility cannot parse a top-level JSON array, so the array is wrapped as the dataObjects
    /// field first; for example "[{…},{…}]" becomes {"dataObjects": [{…},{…}]} and yields two
    /// notes.
    /// </summary>
    public static NewNoteProperties[] FromJson<T>(string json)
    {
        string fixedJson = "{\"dataObjects\": " + json + "}";
        DataObjectWrapper datas = JsonUtility.FromJson<DataObjectWrapper>(fixedJson);

        return datas.dataObjects;
    }
}
