/*
 * Takes the name typed into a TextMeshPro label and stores it either on the GameManager or on the
 * server, as a "user name" message sent through WS_Client.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class SaveName : MonoBehaviour
{
    [SerializeField] private WS_Client wsClient;
    [SerializeField] private GameManager gameManager;
    [FormerlySerializedAs("name")] [SerializeField] private TextMeshProUGUI TMP_Name;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        wsClient = FindObjectOfType<WS_Client>();
    }

    public void SaveNameLocally()
    {
        // Drops the label's final character; the text must hold at least one character or Remove
        // throws.
        gameManager.userName = TMP_Name.text.Remove(TMP_Name.text.Length - 1);
    }

    public void SaveNameOnServer()
    {
        DataEmit dataEmit = new DataEmit() { action = "user name" };
        dataEmit.properties = TMP_Name.text.Remove(TMP_Name.text.Length - 1);
        wsClient.SendData(JsonUtility.ToJson(dataEmit));
    }
}
