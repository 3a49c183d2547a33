/*
 * Base WebSocket client shared by scene-specific subclasses. It takes the socket owned by
 * GameManager and registers itself as GameManager.client. On start it runs the entry step for the
 * active scene, either joining a brainstorm room or requesting the brainstorm list. Outgoing
 * messages are DataEmit objects serialized with JsonUtility, and incoming bytes go to
 * ReceiveServerMessage, which subclasses override.
 */
using Newtonsoft.Json.Linq;
using NativeWebSocket;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Message envelope in which properties is a string, so structured payloads travel as nested JSON
/// text.
/// </summary>
[Serializable]
public class DataEmit
{
    public string action;
    public string properties;
}

public class WS_Client : MonoBehaviour
{
    private WebSocket ws;
    public LobbyManager lobbyManager;

    public SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();
    public GameManager gameManager;
    public string plateforme = "";

    protected virtual void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
        gameManager.client = this;
        ws = gameManager.ws;
        OnSceneLoaded(SceneManager.GetActiveScene());
        plateforme = gameManager.plateforme;
    }

    void Update()
    {
    }

    async void OnApplicationQuit()
    {
        UserLogManager.Instance.AddLog("Quit Application!");
        await ws.Close();
    }

    public void CreateRequest(string action, string properties)
    {
        DataEmit dataEmit = new DataEmit() { action = action, properties = properties };
        SendData(JsonUtility.ToJson(dataEmit));
    }

    public async void SendData(string data)
    {
        // Re-reads the socket from GameManager in case it was replaced; if it is still not open,
        // the message is dropped without error.
        if (ws.State != WebSocketState.Open)
        {
            ws = gameManager.ws;
        }

        if (ws.State == WebSocketState.Open)
        {
            await ws.SendText(data);
        }
    }

    public virtual void ReceiveServerMessage(byte[] bytes)
    {
    }

    public void OnSceneLoaded(Scene scene)
    {
        // Does nothing when there is no socket yet, and sends nothing unless the socket is open.
        if (ws == null)
        {
            return;
        }
        
        Debug.Log("On Scene Loaded");
        if (ws.State == WebSocketState.Open)
        {
            switch (scene.name)
            {
                case "Brainstorm-View":
                case "Brainstorm-View - Mobile":
                    JObject joinedRoom = new JObject();
                    joinedRoom["code"] = gameManager.room.code;
                    joinedRoom["idEntity"] = gameManager.entityID;
                    DataEmit dataEmit = new DataEmit() { action = "brainstorm joined", properties = joinedRoom.ToString() };
                    UserLogManager.Instance.AddLog("Brainstorm " +  gameManager.room.code + " joined !");
                    SendData(JsonUtility.ToJson(dataEmit));
                    break;
                case "BrainstormLobby - Mobile":
                case "BrainstormLobby":
                    ApiManager.Instance.SendRequest(
                        "/v1/entity/brainstorms.php",
                        lobbyManager.GetBrainstorm
                    );
                    break;
            }
        }
    }

    public string GetPlateform()
    {
        // Uses integer division: 1080/1920 is 0, so portrait screens count as Mobile, while
        // 1920/1080 is 1, giving Desktop.
        if (Screen.width / Screen.height == 0)
        {
            return "Mobile";
        }
        else
        {
            return "Desktop";
        }
    }

    public bool IsJsonArray(string jsonData)
    {
        // Supprimer les espaces inutiles
        jsonData = jsonData.Trim();

        // Vérifier si la chaîne se termine par "]}"
        if (!jsonData.EndsWith("]}"))
        {
            return false;
        }

        return true;
    }
}
