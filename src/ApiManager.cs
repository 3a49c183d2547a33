/*
 * Wraps every call this client makes to its server: login by password, OAuth or emailed code,
 * password reset, token checks and refresh, logout, entity switching and generic API posts. Each
 * public method starts a coroutine that builds a WWWForm, posts it, parses the reply as a Message
 * and either hands Message.message to a callback or reacts to known error strings. Access and
 * refresh tokens live on the shared GameManager and are mirrored into PlayerPrefs whenever the
 * server issues a new pair. An access token the server rejects triggers a refresh coroutine that
 * stores the new pair and then replays the original request once. The Instance getter should run
 * before any request, since it fills in the encrypted device description that most forms carry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using System.Net.WebSockets;

/// <summary>
/// Lazily created singleton component; all coroutines run on it, so the requests keep going across
/// scene loads when it was created by the Instance getter.
/// </summary>
public class ApiManager : MonoBehaviour
{
    [Header("Manager")]
    private static ApiManager _instance;
    /// <summary>
    /// Shared GameManager whose accessToken, refreshToken, ws, client and plateforme are read and
    /// written by the coroutines; it must be set before any request that reads tokens.
    /// </summary>
    private static GameManager _gameManager;
    /// <summary>
    /// Base64 AES ciphertext of the device fields, sent as the "deviceInfo" form field.
    /// </summary>
    public string _deviceInfo;
    /// <summary>
    /// Session id of the latest validation-code attempt; overwritten on each attempt.
    /// </summary>
    private string uuid;
    [Header("Data")]
    private static string jeton = "REPLACE_WITH_API_TOKEN";
    /// <summary>
    /// AES key passed to EncryptString; its UTF-8 byte length must be 16, 24 or 32 or the Aes key
    /// setter throws.
    /// </summary>
    private static string unityKey = "REPLACE_WITH_32_CHAR_AES_KEY_000";
    
    /// <summary>
    /// Each tracked request is added just before sending and removed once it completes;
    /// WaitForLogin's polls are not tracked.
    /// </summary>
    private List<UnityWebRequest> activeRequests = new List<UnityWebRequest>();

    /// <summary>
    /// Singleton pattern
    /// Return an instance of manager
    /// </summary>
    public static ApiManager Instance
    {
        // Only the branch that creates a new GameObject fills _gameManager and _deviceInfo; an
        // instance found in the scene keeps whatever it already has and relies on SetGameManager.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ApiManager>();

                if (_instance == null)
                {
                    // attach the API Manager to a Gameobject
                    GameObject gameObject = new GameObject("APIManager");
                    _instance = gameObject.AddComponent<ApiManager>();
                    _gameManager = FindObjectOfType<GameManager>();
                    // Keeps the manager alive across SceneManager.LoadScene calls made by the
                    // logout and refresh paths.
                    DontDestroyOnLoad(gameObject);

                    // prepare device info
                    _instance._deviceInfo = _instance.EncryptString(SystemInfo.deviceUniqueIdentifier + "/*&*/" + SystemInfo.deviceName + "/*&*/" + SystemInfo.deviceModel + "/*&*/" + SystemInfo.deviceType.ToString(), unityKey);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Attach the actual game manager to [this]
    /// </summary>
    /// <param name="gameManager"></param>
    public void SetGameManager(GameManager gameManager)
    {
        // Replaces the shared reference used by every later request, e.g. after a new GameManager
        // appears in a reloaded scene.
        _gameManager = gameManager;
    }

    /// <summary>
    /// Verification on client side of device token
    /// </summary>
    /// <param name="callback"></param>
    public void VerificationDeviceToken(Action<string> callback)
    {
        StartCoroutine(CheckDeviceToken(callback));
    }

    /// <summary>
    /// Reports through the callback in every branch: "success" when the access token is valid,
    /// "fail" on transport error or any other reply, and when only the refresh token is valid it
    /// hands the callback on to AskForNewTokenOnStart, which reports instead.
    /// </summary>
    IEnumerator CheckDeviceToken(Action<string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("jeton", jeton);
        form.AddField("deviceInfo", _deviceInfo);
        form.AddField("accessToken", _gameManager.accessToken);
        // The using block disposes the request after the response is read; the same pattern
        // repeats in every coroutine below.
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/verifToken.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    if (messageServer.message == "access token valid")
                    {
                        callback?.Invoke("success");
                    }
                    else if (messageServer.message == "refresh token valid")
                    {
                        // The callback is passed along rather than invoked here, so the caller
                        // still gets exactly one answer after the refresh finishes.
                        StartCoroutine(AskForNewTokenOnStart(callback));
                    }
                    else
                    {
                        callback?.Invoke("fail");
                    }
                }
                else
                {
                    callback?.Invoke("fail");
                }
            }
            else
            {
                callback?.Invoke("fail");
            }
        }
    }
    
    /// <summary>
    /// Function called by Oauth button
    /// </summary>
    /// <param name="login"></param>
    /// <param name="callback"></param>
    public void OAuth(string login, Action<string> callback = null)
    {
        StartCoroutine(OAuthConnection(login, callback));
    }
    
    /// <summary>
    /// The callback fires only when the server replies with success true; transport errors and
    /// refusals end silently. SendPwdConnection, SendForgotPwd and NewValidationCode below follow
    /// the same rule.
    /// </summary>
    IEnumerator OAuthConnection(string login, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("jeton", jeton);
        form.AddField("email", login);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url +"/init_oauth.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message);
                }
            }
        }
    }
    
    /// <summary>
    /// Function called by send password button
    /// </summary>
    /// <param name="login"></param>
    /// <param name="password"></param>
    /// <param name="callback"></param>
    public void SendPwd(string login, string password, Action<string> callback = null)
    {
        StartCoroutine(SendPwdConnection(login, password, callback));
    }
    
    /// <summary>
    /// Sends the password as a plain form field alongside the encrypted device description.
    /// </summary>
    IEnumerator SendPwdConnection(string login, string password, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("jeton", jeton);
        form.AddField("email", login);
        form.AddField("password", password);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/verifPwd.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message);
                }
            }
        }
    }
    
    /// <summary>
    /// Function called by forgot password button
    /// </summary>
    /// <param name="login"></param>
    /// <param name="callback"></param>
    public void SendForgot(string login, Action<string> callback = null)
    {
        StartCoroutine(SendForgotPwd(login, callback));
    }
    
    /// <summary>
    /// Unlike the other login routes, this form carries no deviceInfo field.
    /// </summary>
    IEnumerator SendForgotPwd(string login, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("jeton", jeton);
        form.AddField("email", login);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/forgotPwd.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message);
                }
            }
        }
    }

    /// <summary>
    /// Function called by [ask new validation code] button
    /// </summary>
    /// <param name="login"></param>
    /// <param name="callback"></param>
    public void AskNewValidationCode(string login, Action<string> callback = null)
    {
        StartCoroutine(NewValidationCode(login, callback));
    }
    
    IEnumerator NewValidationCode(string login, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("jeton", jeton);
        form.AddField("email", login);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/askNewValidationCode.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message);
                }
            }
        }
    }
    
    /// <summary>
    /// Function called by validate button
    /// </summary>
    /// <param name="login"></param>
    /// <param name="code"></param>
    /// <param name="callback"></param>
    public void SendValidationCode(string login, string code, Action<string> callback = null)
    {
        StartCoroutine(SendValidationCodeConnection(login, code, callback));
    }
    
    /// <summary>
    /// A fresh GUID is sent as "session" with the code; on success the same id is handed to
    /// WaitForLogin, which polls until the server issues tokens for that session.
    /// </summary>
    IEnumerator SendValidationCodeConnection(string login, string code, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        uuid = Guid.NewGuid().ToString();
        form.AddField("jeton", jeton);
        form.AddField("email", login);
        form.AddField("deviceInfo", _deviceInfo);
        form.AddField("code", code);
        form.AddField("session", uuid);
        using (UnityWebRequest www = UnityWebRequest.Post(url+"/verifValidationCode.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    StartCoroutine(WaitForLogin(uuid, callback));
                }
            }
        }
    }
    
    /// <summary>
    /// Function called by disconnect button
    /// </summary>
    public void SendDeconnection()
    {
        StartCoroutine(SendDeconnectionRequest());
    }
    
    /// <summary>
    /// On success this clears the stored tokens, tells the socket client to disconnect, drops ws
    /// and destroys the GameManager, then reloads the connection scene. On "Problem access token"
    /// it refreshes and retries itself; the other three listed messages are ignored.
    /// </summary>
    IEnumerator SendDeconnectionRequest()
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/disconnect.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    PlayerPrefs.DeleteKey("accessToken");
                    PlayerPrefs.DeleteKey("refreshToken");
                    DataEmit data = new DataEmit();
                    data.action = "disconnect";
                    // The disconnect notice goes over the existing client before ws is cleared and
                    // the GameManager is destroyed.
                    _gameManager.client.SendData(JsonUtility.ToJson(data));
                    _gameManager.ws = null;
                    Destroy(_gameManager.gameObject);
                    
                    // Destroy is deferred until the end of the frame, so the scene load waits a
                    // frame so the GameManager is already gone.
                    StartCoroutine(LogoutAfterFrame());
                }
                else if (messageServer.message == "Problem access token")
                {
                    // AskForNewTokenDisconnect calls this coroutine again once it has stored the
                    // new pair, so the logout is retried with the refreshed access token.
                    StartCoroutine(AskForNewTokenDisconnect());
                }
                else if (messageServer.message == "No access to entity" || messageServer.message == "Missing arguments" || messageServer.message == "Problem connection")
                {
                }
            }
        }
    }
    
    IEnumerator LogoutAfterFrame()
    {
        yield return null; 
        SceneManager.LoadScene("ConnexionClientToServer");
    }
    
    /// <summary>
    /// Same refresh exchange as AskForNewToken, but on success it restarts the logout instead of a
    /// generic request. A refusal sends the player to the login scene that matches
    /// GameManager.plateforme.
    /// </summary>
    IEnumerator AskForNewTokenDisconnect()
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("refreshToken", _gameManager.refreshToken);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/refresh_my_token.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            // Anything other than a connection or protocol error is parsed, which includes a
            // data-processing error as well as Success.
            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                // JsonUtility throws on malformed text; the catch turns that into a log entry and
                // nothing else happens.
                try
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Debug.Log("success");
                        
                        // The token pair arrives as a JSON string nested inside Message.message,
                        // so it is parsed a second time.
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);

                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                        StartCoroutine(SendDeconnectionRequest());
                    }
                    else
                    {
                        // For example, plateforme "Mobile" loads "Login - Mobile"; any other
                        // value, null included, loads "Login".
                        string sceneName = _gameManager.plateforme == "Mobile" ? "Login - Mobile" : "Login";
                        SceneManager.LoadScene(sceneName);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Refresh token not valid");
                }
            }
        }
    }

    /// <summary>
    /// Used to send request to server
    /// </summary>
    /// <param name="file"></param>
    /// <param name="argument"></param>
    /// <param name="callback"></param>
    public void SendRequest(string file, Action<string> callback, SerializableDictionary<string, string> argument = null)
    {
        // Routes go under "/api" on the current server URL; for example, file "/v1/x.php" posts to
        // url + "/api/v1/x.php".
        StartCoroutine(SendRequestCoroutine(url + "/api" + file, callback, argument));
    }

    /// <summary>
    /// The file argument here is already a full URL. alreadyNew caps token refresh at one per
    /// request. First call: alreadyNew false, the server says "Problem access token",
    /// AskForNewToken runs with true, and on success it replays this coroutine with true. If the
    /// replay hits the same error, no further refresh starts and the callback is never called.
    /// </summary>
    IEnumerator SendRequestCoroutine(string file, Action<string> callback, SerializableDictionary<string, string> argument = null, bool alreadyNew = false)
    {
        WWWForm form = new WWWForm();
        // Every API call carries the current access token, read when the coroutine starts, so a
        // replay after a refresh sends the new one.
        form.AddField("accessToken", _gameManager.accessToken);
        if (argument != null)
        {
            foreach (var kvp in argument)
            {
                // Caller arguments go in after accessToken; a key named "accessToken" adds a
                // second field rather than replacing it.
                form.AddField(kvp.Key, kvp.Value);
            }
        }
        using (UnityWebRequest www = UnityWebRequest.Post(file, form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);

                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message);
                }
                else
                {
                    switch (messageServer.message)
                    {
                        case "Problem access token":
                            if (!alreadyNew)
                            {
                                StartCoroutine(AskForNewToken(file, callback, argument, true));
                            }
                            break;
                        case "No access to entity":
                        case "Missing arguments":
                        case "Problem connection":
                            // These known failures are swallowed; the callback is not invoked and
                            // nothing is logged.
                            break;
                    }
                }
            }
        }
    }

    public void SendRequestWithArguments(string file, Action<string, SerializableDictionary<string, string>> callback, SerializableDictionary<string, string> argument = null)
    {
        StartCoroutine(SendRequestWithArgumentsCoroutine(url + "/api" + file, callback, argument));
    }

    /// <summary>
    /// Same flow as SendRequestCoroutine, except that the callback also gets back the argument
    /// dictionary it was called with, so one handler can tell several concurrent requests apart.
    /// </summary>
    IEnumerator SendRequestWithArgumentsCoroutine(string file, Action<string, SerializableDictionary<string, string>> callback, SerializableDictionary<string, string> argument = null, bool alreadyNew = false)
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        if (argument != null)
        {
            foreach (var kvp in argument)
            {
                form.AddField(kvp.Key, kvp.Value);
            }
        }
        using (UnityWebRequest www = UnityWebRequest.Post(file, form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);

                if (messageServer.success == true)
                {
                    Debug.Log("success");
                    callback?.Invoke(messageServer.message, argument);
                }
                else
                {
                    switch (messageServer.message)
                    {
                        case "Problem access token":
                            if (!alreadyNew)
                            {
                                StartCoroutine(AskForNewTokenWithArguments(file, callback, argument, true));
                            }
                            break;
                        case "No access to entity":
                        case "Missing arguments":
                        case "Problem connection":
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ask the token
    /// </summary>
    public void AskForRefreshToken()
    {
        StartCoroutine(AskForNewToken());
    }

    /// <summary>
    /// Exchanges the current access and refresh tokens for a new pair. With file set, it then
    /// replays SendRequestCoroutine with the given alreadyNew. Called through AskForRefreshToken,
    /// file is null and only the tokens change.
    /// </summary>
    IEnumerator AskForNewToken(string file = null, Action<string> callback = null, SerializableDictionary<string, string> argument = null, bool alreadyNew = false)
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("refreshToken", _gameManager.refreshToken);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/refresh_my_token.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                try
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Debug.Log("success");
                        
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);

                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                        // This sits inside the try, so an exception from Close, such as when ws is
                        // null after a logout, is caught and logged and the replay below is
                        // skipped.
                        _gameManager.ws.Close();
                        if (file != null)
                        {
                            // alreadyNew is forwarded unchanged; callers pass true so the replay
                            // cannot start another refresh.
                            StartCoroutine(SendRequestCoroutine(file, callback, argument, alreadyNew));
                        }
                    }
                    else
                    {
                        string sceneName = _gameManager.plateforme == "Mobile" ? "Login - Mobile" : "Login";
                        SceneManager.LoadScene(sceneName);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Refresh token not valid");
                }
            }
        }
    }
    
    /// <summary>
    /// Ask the token
    /// </summary>
    public void AskForRefreshToken2()
    {
        StartCoroutine(AskForNewTokenWithArguments());
    }

    /// <summary>
    /// Mirror of AskForNewToken for the dictionary-returning request family; the replay goes
    /// through SendRequestWithArgumentsCoroutine.
    /// </summary>
    IEnumerator AskForNewTokenWithArguments(string file = null, Action<string, SerializableDictionary<string, string>> callback = null, SerializableDictionary<string, string> argument = null, bool alreadyNew = false)
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("refreshToken", _gameManager.refreshToken);
        form.AddField("deviceInfo", _deviceInfo);
        
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/refresh_my_token.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                try
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Debug.Log("success");
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);

                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                        _gameManager.ws.Close();
                        if (file != null)
                        {
                            StartCoroutine(SendRequestWithArgumentsCoroutine(file, callback, argument, alreadyNew));
                        }
                    }
                    else
                    {
                        string sceneName = _gameManager.plateforme == "Mobile" ? "Login - Mobile" : "Login";

                        SceneManager.LoadScene(sceneName);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Refresh token not valid");
                }
            }
        }
    }
    
    public void AskForRefreshTokenOnStart(Action<string> callback)
    {
        StartCoroutine(AskForNewTokenOnStart(callback));
    }

    /// <summary>
    /// Startup refresh. Unlike the other refresh coroutines it never changes scene and reports
    /// through the callback instead: "success" after storing the new pair, "fail" after a refusal
    /// (which also deletes both stored tokens), on a parse exception, or on a transport error.
    /// </summary>
    IEnumerator AskForNewTokenOnStart(Action<string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("refreshToken", _gameManager.refreshToken);
        form.AddField("deviceInfo", _deviceInfo);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/refresh_my_token.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);

            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                try
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Debug.Log("success");
                        
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);

                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                        // The callback runs after the new pair is stored on the GameManager and in
                        // PlayerPrefs, so the caller can use the tokens at once.
                        callback?.Invoke("success");
                    }
                    else
                    {
                        PlayerPrefs.DeleteKey("accessToken");
                        PlayerPrefs.DeleteKey("refreshToken");
                        callback?.Invoke("fail");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Refresh token not valid");
                    callback?.Invoke("fail");
                }
            }
            else
            {
                callback?.Invoke("fail");
            }
        }
    }

    public void ConnectToEntity(string entityId)
    {
        StartCoroutine(AskForNewTokenEntity(entityId));
    }

    /// <summary>
    /// Posts the current tokens with an entity id and, on success, replaces both stored tokens with
    /// the pair the server returns. There is no callback; a refusal or transport error leaves the
    /// old tokens in place.
    /// </summary>
    IEnumerator AskForNewTokenEntity(string entityId)
    {
        WWWForm form = new WWWForm();
        form.AddField("accessToken", _gameManager.accessToken);
        form.AddField("refreshToken", _gameManager.refreshToken);
        form.AddField("deviceInfo", _deviceInfo);
        form.AddField("id_entity", entityId.ToString());
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/api/v1/entity/connectToEntity.php", form))
        {
            activeRequests.Add(www);
            yield return www.SendWebRequest();
            activeRequests.Remove(www);
            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                try
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);
                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Refresh token not valid");
                }
            }
        }
    }
    
    /// <summary>
    /// Sign message with HMAC-SHA256
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static string GenerateSignature(string data)
    {
        // HMAC-SHA256 keyed with the UTF-8 bytes of jeton; the 32-byte digest always encodes to 44
        // Base64 characters.
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(jeton)))
        {
            byte[] hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
            return Convert.ToBase64String(hashBytes);
        }
    }
    
    /// <summary>
    /// Encrypt a string with AES
    /// </summary>
    /// <param name="plainText"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public string EncryptString(string plainText, string key)
    {
        // Aes.Create defaults to CBC with PKCS7 padding. The output is Base64 of the 16-byte IV
        // followed by the ciphertext, so a reader must split off the first 16 bytes as the IV.
        // Example: a 40-byte UTF-8 plaintext pads to 48 bytes, plus the 16-byte IV gives 64 bytes,
        // which is 88 Base64 characters.
        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            // A new random IV on each call means the same device string encrypts to different
            // output on each run.
            aesAlg.GenerateIV();

            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // The IV goes into the stream before any ciphertext, so it heads the output.
                msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                }

                // Disposing the writer and the CryptoStream first flushes the final padded block;
                // reading the array inside those usings would miss it.
                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }
    }

    /// <summary>
    /// Polls the token endpoint every two seconds with the same session form until the server
    /// reports success. A success whose token parses to null logs and leaves the loop at once.
    /// After a successful token the loop still waits two seconds before ending. Transport errors
    /// and success false just lead to another poll.
    /// </summary>
    IEnumerator WaitForLogin(string sessionId, Action<string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("session", sessionId);
        bool gotToken = false;
        while (!gotToken)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(url + "/api/v1/orb/getToken.php", form))
            {
                yield return www.SendWebRequest();
                Debug.Log("Here1");
                if (www.result == UnityWebRequest.Result.Success)
                {
                    Message messageServer = JsonUtility.FromJson<Message>(www.downloadHandler.text);
                    if (messageServer.success == true)
                    {
                        Token tokenObject = JsonUtility.FromJson<Token>(messageServer.message);
                        if (tokenObject == null)
                        {
                            Debug.LogError("Token is null");
                            break;
                        }
                        _gameManager.accessToken = tokenObject.access_token;
                        _gameManager.refreshToken = tokenObject.refresh_token;
                        PlayerPrefs.SetString("accessToken", tokenObject.access_token);
                        PlayerPrefs.SetString("refreshToken", tokenObject.refresh_token);
                        // Setting the flag rather than breaking lets the loop finish through its
                        // normal wait and condition check.
                        gotToken = true;
                        callback?.Invoke("got token");
                    }
                }
            }
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Read from PlayerPrefs on every access, so changing "serverUrl" redirects all later requests
    /// without a restart; the literal is used only when the pref is absent.
    /// </summary>
    private string url => PlayerPrefs.GetString("serverUrl", "http://203.0.113.10:8020");
}
