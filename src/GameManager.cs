using System.Collections.Generic;
using NativeWebSocket;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: lives across scenes, keeps the session (tokens, member, entity, room), opens the
/// socket to the server (PlayerPrefs "socketUrl") with the access token, hands every message to
/// the scene's client, and reopens the socket when it closes.
/// </summary>
public class GameManager : MonoBehaviour
{
    public string accessToken;
    public string refreshToken;
    public string idMember;
    public string userName;
    public BrainstormActions userRole;
    public string entityID;
    public BrainstormProperties room;
    public string plateforme;

    public WebSocket ws;
    public WS_Client client;

    public KeyboardManager keyboardManager;
    public EmojiDetector emojiDetector;
    public NotificationManager notificationManager;
    public CursorManager cursorManager;

    private float reconnectTime;

    private static string SocketUrl => PlayerPrefs.GetString("socketUrl", "ws://203.0.113.10:8020");

    private void Awake()
    {
        // Scene 0 is loaded again after log-in; the manager already alive keeps the session.
        if (FindObjectsByType<GameManager>(FindObjectsSortMode.None).Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        accessToken = PlayerPrefs.GetString("accessToken");
        refreshToken = PlayerPrefs.GetString("refreshToken");
        plateforme = FindFirstObjectByType<WS_Client>().GetPlateform();
        ApiManager.Instance.SetGameManager(this);
        SceneManager.sceneLoaded += OnSceneLoaded;
        OpenSocket();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Back on the connection scene with new tokens (after log-in), the socket is opened again
    /// with them, so the server knows the member.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == 0 && ws != null)
        {
            ws.Close();
        }
    }

    private void OpenSocket()
    {
        ws = new WebSocket(SocketUrl, new Dictionary<string, string> { { "accessToken", accessToken ?? "" } });
        ws.OnMessage += bytes => client.ReceiveServerMessage(bytes);
        ws.OnError += error => Debug.LogWarning("Socket error: " + error);
        ws.OnClose += code => Debug.Log("Socket closed: " + code);
        ws.Connect();
    }

    private void Update()
    {
        if (ws == null)
        {
            return;
        }
        if (ws.State == WebSocketState.Closed && Time.time >= reconnectTime)
        {
            reconnectTime = Time.time + 2f;
            OpenSocket();
        }
        // Messages wait while no scene client is registered (between two scenes).
        if (client)
        {
            ws.DispatchMessageQueue();
        }
    }

    /// <summary>
    /// Checks the stored token: a valid one opens the dashboard, otherwise the login scene.
    /// </summary>
    public void CheckToken()
    {
        ApiManager.Instance.VerificationDeviceToken(result =>
        {
            string scene = result == "success" ? "Dashboard" : "Login";
            SceneManager.LoadScene(plateforme == "Mobile" ? scene + " - Mobile" : scene);
        });
    }
}
