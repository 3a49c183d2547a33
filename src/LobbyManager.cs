/*
 * Runs the brainstorm lobby. Create, update and delete go to the REST API through ApiManager, and
 * each success callback broadcasts the change over the WebSocket client and then updates the local
 * widget grid. Widgets are built from brainstormPrefab under brainstormGrid and registered with
 * SearchBrainstorm by id, which later update and delete lookups depend on. Selecting a widget
 * copies its properties into actualBrainstormProperties, which invitation, participant, comment
 * and join requests then read. Dates are sent to the server in UTC and stored and shown in local
 * time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnsplashExplorerForUnity;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

public class LobbyManager : MonoBehaviour
{
    [SerializeField] private GalleryExampleScript galleryExampleScript;
    public GameObject brainstormPrefab;

    public WidgetSelectFeedBack widgetSelectFeedBack;

    public BrainstormProperties actualBrainstormProperties;

    public BrainstormParticipantsManager brainstormParticipantsManager;

    public BrainstormCommentsManager brainstormCommentsManager;

    public BrainstormOptionsManager brainstormOptionsManager;

    public InvitationManager brainstormInvitationManager;

    public WaitingRoomManager waitingRoomManager;

    public WS_Client wsClient;

    [Header("Create Brainstorm Panel")]
    [SerializeField] private CreateBrainstormPanel createBrainstormPanel;


    [Header("Right Panel Components")]
    public RightPanelManager rightPanelManager;
    [SerializeField] public GameObject rightPanel;
    [SerializeField] private TextMeshProUGUI brainstormName;
    [SerializeField] private TextMeshProUGUI creationDate;
    [SerializeField] private TextMeshProUGUI creationHour;
    [SerializeField] private TextMeshProUGUI organisatorName;
    [SerializeField] TMP_InputField nameInputField;
    [SerializeField] TMP_InputField commentInputField;
    [SerializeField] private GameObject participantsTab;
    [SerializeField] private GameObject commentsTab;
    public string lobbyBrainstormCode;


    /// <summary>
    /// Each request method starts a new dictionary, so a request still in flight keeps its own.
    /// </summary>
    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();
    [Header("Roles")]
    public List<BrainstormActions> brainstormRoles = new List<BrainstormActions>();
    public GameObject brainstormGrid;

    [Header("Status")]
    [SerializeField] private TextMeshProUGUI brainstormStatus;
    [SerializeField] private GameObject started;
    [SerializeField] private GameObject cancel;
    [SerializeField] private GameObject paused;
    [SerializeField] private GameObject wait;

    [Header("Join Button")]
    [SerializeField] private Button joinBrainstorm;

    [Header("Search Brainstorm")]
    [SerializeField] private SearchBrainstorm searchBrainstorm;

    
    private void Start()
    {
        // With no GameManager in the loaded scenes, build index 0 is loaded and the rest of the
        // setup is skipped.
        if(FindFirstObjectByType<GameManager>() == false){
            SceneManager.LoadScene(0);
            return;
        }
        createBrainstormPanel.GetMembers();
        // Each input field opens the shared on-screen keyboard when selected; the null checks let
        // a scene leave a field unassigned.
        if (nameInputField)
        {
            nameInputField.onSelect.AddListener((string _) => OnInputFieldSelected(nameInputField));
        }
        if (commentInputField)
        {
            commentInputField.onSelect.AddListener((string _) => OnInputFieldSelected(commentInputField));
        }
        if (createBrainstormPanel.brainstormTheme)
        {
            createBrainstormPanel.brainstormTheme.onSelect.AddListener((string _) => OnInputFieldSelected(createBrainstormPanel.brainstormTheme));
        }
    }

    /// <summary>
    /// Send a request to the backend to create a brainstorm.
    /// </summary>
    public void CreateBrainstormOnBDD(){
        argument = new SerializableDictionary<string, string>();
        // The date text must be day-month-year, and hour and minute come from the text of the
        // chosen dropdown options; ParseExact and Int32.Parse throw if the text does not match.
        DateTime date = DateTime.ParseExact(createBrainstormPanel.brainstormDate.text, "dd-MM-yyyy", null);
        date = date.AddHours(Int32.Parse(createBrainstormPanel.brainstormHour.options[createBrainstormPanel.brainstormHour.value].text));
        DateTime localTime = date.AddMinutes(Int32.Parse(createBrainstormPanel.brainstormMinute.options[createBrainstormPanel.brainstormMinute.value].text));
        // The parsed value has unspecified kind, so ToUniversalTime treats it as local: options 14
        // and 30 on a UTC+2 machine are sent as 12:30.
        DateTime utcTime = localTime.ToUniversalTime();
        string brainstormDate = utcTime.ToString("yyyy-MM-dd HH:mm");

        argument.Add("name", createBrainstormPanel.brainstormTheme.text);
        
        argument.Add("brainstormDate", brainstormDate);
        // The background chooser index is zero-based and the server id is one higher, so index 0
        // is sent as "1".
        argument.Add("idBrainstormBackground", (createBrainstormPanel.chooseBrainstormBkgd.i + 1).ToString());
        argument.Add("participant", createBrainstormPanel.memberSelectorManager.GetSelectedMembers());
        // With no gallery photo chosen, a single space is sent as imageID instead of an empty
        // value.
        if(galleryExampleScript.actualPhotoID == string.Empty){
            argument.Add("imageID", " ");
        }else{
            argument.Add("imageID", galleryExampleScript.actualPhotoID);
        }
        // The same dictionary comes back to BrainstormCodeReceived, which reads its "participant"
        // entry.
        ApiManager.Instance.SendRequestWithArguments("/v1/entity/brainstorms/create.php", BrainstormCodeReceived, argument);
    }

    /// <summary>
    /// Sends only the fields that differ from actualBrainstormProperties, always with idBrainstorm,
    /// and sends nothing when none differ.
    /// </summary>
    public void UpdateBrainstormOnBDD()
    {
        
        argument = new SerializableDictionary<string, string>();
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());
        if (actualBrainstormProperties.name != createBrainstormPanel.brainstormTheme.text)
        {
            argument.Add("name", createBrainstormPanel.brainstormTheme.text);
        }

        DateTime date = DateTime.ParseExact(createBrainstormPanel.brainstormDate.text, "dd-MM-yyyy", null);
        date = date.AddHours(Int32.Parse(createBrainstormPanel.brainstormHour.options[createBrainstormPanel.brainstormHour.value].text));
        DateTime localTime = date.AddMinutes(Int32.Parse(createBrainstormPanel.brainstormMinute.options[createBrainstormPanel.brainstormMinute.value].text));
        DateTime utcTime = localTime.ToUniversalTime();
        string brainstormDate = utcTime.ToString("yyyy-MM-dd HH:mm");

        // The stored date is local time, formatted in CreateBrainstormWidget, so it is compared
        // with localTime, while the UTC value is what gets sent.
        if (actualBrainstormProperties.brainstormDate != localTime.ToString("yyyy-MM-dd HH:mm"))
        {
            argument.Add("brainstormDate", brainstormDate);
        }

        // Same one-based background id as in creation: stored id 3 with chooser index 2 counts as
        // unchanged.
        if (actualBrainstormProperties.idBrainstormBackground != createBrainstormPanel.chooseBrainstormBkgd.i + 1)
        {
            argument.Add("idBrainstormBackground", (createBrainstormPanel.chooseBrainstormBkgd.i + 1).ToString());
        }
        // The image is sent only when a photo is chosen and differs from the stored one, so
        // clearing the choice never resets it.
        if (galleryExampleScript.actualPhotoID != string.Empty && galleryExampleScript.actualPhotoID != actualBrainstormProperties.imageID)
        {
            argument.Add("imageID", galleryExampleScript.actualPhotoID);
        }

        // The three participant diffs are taken against the participant list the panel loaded;
        // "[]" is the exact string MemberSelectorManager returns when a diff is empty.
        string participantJson = createBrainstormPanel.memberSelectorManager.GetAddedParticipants(createBrainstormPanel.participants);
        if (participantJson != "[]")
        {
            argument.Add("participantAdded", participantJson);
        }

        participantJson = createBrainstormPanel.memberSelectorManager.GetUpdatedParticipants(createBrainstormPanel.participants);
        if (participantJson != "[]")
        {
            argument.Add("participantUpdated", participantJson);
        }

        participantJson = createBrainstormPanel.memberSelectorManager.GetRemovedParticipants(createBrainstormPanel.participants);
        if (participantJson != "[]")
        {
            argument.Add("participantRemoved", participantJson);
        }
        // A count of 1 means only idBrainstorm was added, so there is no change to send.
        if (argument.Count == 1)
        {
            return;
        }
        ApiManager.Instance.SendRequestWithArguments("/v1/entity/brainstorms/update.php", BrainstormUpdated, argument);
    }

    /// <summary>
    /// Send a request to the backend to delete a brainstorm.
    /// </summary>
    public void DeleteBrainstormOnBDD(int idBrainstorm){
        argument = new SerializableDictionary<string, string>();
        argument.Add("idBrainstorm", idBrainstorm.ToString());
        ApiManager.Instance.SendRequestWithArguments("/v1/entity/brainstorms/delete.php", BrainstormDeleted, argument);
    }

    /// <summary>
    /// Callback function to handle the brainstorm code.
    /// </summary>
    /// <param name="message">The message containing the brainstorm code.</param>
    /// <param name="argument">Additional arguments.</param>
    public void BrainstormCodeReceived(string message, SerializableDictionary<string, string> argument)
    {
        // The server reply holds the new brainstorm's fields; the request's participant JSON is
        // added so the broadcast carries the invited members, and the same object then builds the
        // local widget.
        JObject roomInfo = JObject.Parse(message);
        roomInfo["participant"] = argument["participant"];
        Debug.Log("Room Properties: " + roomInfo.ToString());
        wsClient.CreateRequest("create brainstorm", roomInfo.ToString());
        CreateBrainstormWidget(roomInfo);
    }

    /// <summary>
    /// Broadcast the updated brainstorm information and refresh its widget.
    /// </summary>
    public void BrainstormUpdated(string participant, SerializableDictionary<string, string> argument)
    {
        // The callback's first argument, the server reply, is stored under "participant". The
        // request fields are copied except the added and updated participant lists, so the
        // broadcast and UpdateBrainstormWidget see idBrainstorm plus the changed fields.
        JObject roomInfo = new JObject();
        roomInfo["participant"] = participant;
        foreach (var item in argument)
        {
            if (item.Key == "participantAdded" || item.Key == "participantUpdated")
            {   
                continue;
            }else{
                roomInfo[item.Key] = item.Value;
            }
                
        }
        
        wsClient.CreateRequest("update brainstorm", roomInfo.ToString());

        UpdateBrainstormWidget(roomInfo);
    }

    public void BrainstormDeleted(string participant, SerializableDictionary<string, string> argument)
    {
        JObject brainstormInfo = new JObject();
        brainstormInfo["idBrainstorm"] = argument["idBrainstorm"];
        // The code is taken from the brainstorm currently held by the options manager, not from
        // the request arguments.
        brainstormInfo["brainstormCode"] = brainstormOptionsManager.brainstormInfo.properties.code;
        brainstormInfo["participant"] = participant;
        wsClient.CreateRequest("delete brainstorm", brainstormInfo.ToString());

        DeleteBrainstormWidget(brainstormInfo);
    }

    public void JoinBrainstorm()
    {
        // The selected brainstorm's properties are serialized with JsonUtility and nested as a
        // JSON string, together with the entity id and access token, inside a "try join
        // brainstorm" message.
        JObject argument = new JObject();
        argument["brainstormProperties"] = JsonUtility.ToJson(actualBrainstormProperties);
        argument["idEntity"] = wsClient.gameManager.entityID;
        argument["accessToken"] = wsClient.gameManager.accessToken;
        DataEmit emitData = new DataEmit
        {
            action = "try join brainstorm",
            properties = argument.ToString()
        };
        // Serialize the class instance to JSON
        wsClient.SendData(JsonUtility.ToJson(emitData));
    }

    public void tryJoinBrainstormWithUrl(){
        
    }

    #region Widget Manipulation

    public void GetBrainstorm(string brainstormInfo)
    {
        // Each array element becomes one widget, and an empty array creates none. This also serves
        // as the callback for the single-brainstorm fetch in UpdateBrainstormWidget.
        JArray response = JArray.Parse(brainstormInfo);
        List<string> brainstorms = new List<string>();

        foreach (JToken brainstorm in response)
        {
            brainstorms.Add(brainstorm.ToString());
        }

        foreach (string brainstormJson in brainstorms)
        {
            JObject brainstormData = JObject.Parse(brainstormJson);
            CreateBrainstormWidget(brainstormData);
        }
    }

    public void GetParticipant()
    {
        argument = new SerializableDictionary<string, string>();
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());
        // The participants reply goes straight to the participants manager, which fills its list
        // for the selected brainstorm.
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants.php", brainstormParticipantsManager.ParticipantReceived, argument);
    }

    public void GetComment()
    {
        // Comments are requested over the WebSocket rather than the REST API; the reply is handled
        // by whatever listens for that action.
        argument = new SerializableDictionary<string, string>();
        argument["idBrainstorm "] = actualBrainstormProperties.idBrainstorm.ToString();
        argument["code"] = actualBrainstormProperties.code;
        argument["idEntity"] = wsClient.gameManager.entityID;
        DataEmit commentData = new DataEmit
        {
            action = "get brainstorm comment",
            properties = JsonUtility.ToJson(argument)
        };
        wsClient.SendData(JsonUtility.ToJson(commentData));
    }

    public void CreateBrainstormWidget(JObject roomInfo)
    {
        // String fields become null when absent, while the id fields use int casts and therefore
        // must be present in roomInfo.
        BrainstormProperties properties = new BrainstormProperties
        {
            code = roomInfo["code"]?.ToString(),
            name = roomInfo["name"]?.ToString(),
            imageID = roomInfo["imageID"]?.ToString(),
            idBrainstorm = (int)roomInfo["idBrainstorm"]
        };
        // The server date is treated as UTC and stored in local time, so 12:30 from the server
        // reads 14:30 on a UTC+2 machine.
        DateTime utcTime = DateTime.Parse((string)roomInfo["brainstormDate"]);
        DateTime localTime = utcTime.ToLocalTime();
        properties.brainstormDate = localTime.ToString("yyyy-MM-dd HH:mm");
        properties.idBrainstormStatus = (int)roomInfo["idBrainstormStatus"];
        properties.libBrainstormStatus = roomInfo["libBrainstormStatus"]?.ToString();
        properties.idBrainstormRole = (int)roomInfo["idBrainstormRole"];
        properties.libBrainstormRole = roomInfo["libBrainstormRole"]?.ToString();
        properties.idBrainstormBackground = (int)roomInfo["idBrainstormBackground"];
        properties.libBrainstormBackground = roomInfo["libBrainstormBackground"]?.ToString();
        properties.organisatorName = roomInfo["organisatorName"]?.ToString();
        properties.nbrParticipants = roomInfo["nbrParticipants"]?.ToString();
        properties.idInvState = (int)roomInfo["idInvState"];
        properties.libInvState = roomInfo["libInvState"]?.ToString();
        
        GameObject actualWidget = Instantiate(brainstormPrefab);
        actualWidget.transform.SetParent(brainstormGrid.transform);
        // SetParent keeps the world transform by default, so the local scale is reset to 1 after
        // reparenting into the grid.
        actualWidget.transform.localScale = new Vector3(1, 1, 1);
        // On mobile, lobbyBrainstormCode ends up as the code of the most recently created widget.
        if(wsClient.plateforme == "Mobile"){
            lobbyBrainstormCode = properties.code;
        }
        // Status ids start at 1 and the enum starts at 0, so status id 1 becomes
        // (BrainstormStatus)0.
        actualWidget.GetComponent<BrainstormInfo>().SetBrainstormInfo(properties, (BrainstormStatus)(properties.idBrainstormStatus - 1));
        // Registering by id is what lets UpdateBrainstormWidget and DeleteBrainstormWidget find
        // this widget later.
        searchBrainstorm.AddBrainstormToList(actualWidget, properties.name, properties.idBrainstorm);
    }

    public void UpdateBrainstormWidget(JObject roomInfo)
    {  
        // If no widget exists for the id, the else branch fetches the brainstorm by id and builds
        // it through GetBrainstorm instead of applying fields.
        GameObject foundWidget = searchBrainstorm.GetBrainstormObject(roomInfo["idBrainstorm"].ToObject<int>());
        if(foundWidget){
            BrainstormInfo brainstormInfo = foundWidget.GetComponent<BrainstormInfo>();
            foreach (var item in roomInfo)
            {   
                Debug.Log(item.Key + " " + item.Value?.ToString());
                switch (item.Key){
                    // In a switch inside foreach, continue moves on to the next key; these two
                    // keys carry no widget data.
                    case "idBrainstorm" or "participant":
                        continue;
                    case "name":
                        brainstormInfo.properties.name =  item.Value.ToString();
                        brainstormInfo.brainstormName.text = item.Value.ToString();
                    break;
                    case "brainstormDate":
                        // The incoming date is UTC text with unspecified kind, and ToLocalTime
                        // treats it as UTC, matching the local format CreateBrainstormWidget
                        // stores.
                        brainstormInfo.properties.brainstormDate = DateTime.Parse(item.Value.ToString()).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
                        brainstormInfo.dateText.text = DateTime.Parse(item.Value.ToString()).ToLocalTime().ToString("dd-MM-yyyy");
                        brainstormInfo.hourText.text = DateTime.Parse(item.Value.ToString()).ToLocalTime().ToString("HH:mm");
                    break;
                    case "idBrainstormStatus":
                        brainstormInfo.properties.idBrainstormStatus = item.Value.ToObject<int>();
                    break;
                    case "idBrainstormBackground":
                        brainstormInfo.properties.idBrainstormBackground = item.Value.ToObject<int>();
                    break;
                    case "imageID":
                        brainstormInfo.properties.imageID = item.Value.ToString();
                        brainstormInfo.SetImageBackground(item.Value.ToString());
                    break;
                    // Any other key is logged and otherwise ignored.
                    default:
                        Debug.LogWarning("Categorie not found : " + item.Key);
                    break;
                }
            }
        }else{
            argument = new SerializableDictionary<string, string>();
            argument.Add("idBrainstorm", roomInfo["idBrainstorm"].ToString());
            ApiManager.Instance.SendRequest("/v1/entity/brainstorms/brainstormById.php", GetBrainstorm, argument);
        }
    }

    public void DeleteBrainstormWidget(JObject roomInfo)
    {
        // When the removed brainstorm is the one selected, its details are closed first: the right
        // panel and selection highlight on desktop, and the options panel on every platform.
        if(actualBrainstormProperties.idBrainstorm == roomInfo["idBrainstorm"].ToObject<int>()){
            if(wsClient.plateforme == "Desktop"){
                rightPanelManager.HidePanel();
                widgetSelectFeedBack.Reset();
            }
            brainstormOptionsManager.brainstormOptions.SetActive(false);
        }
        GameObject foundWidget = searchBrainstorm.GetBrainstormObject(roomInfo["idBrainstorm"].ToObject<int>());
        if(foundWidget){
            // The widget is removed from the search list before it is destroyed, so later lookups
            // by id no longer find it.
            searchBrainstorm.RemoveBrainstormFromList(roomInfo["idBrainstorm"].ToObject<int>());
            Destroy(foundWidget);
        }
    }

    #endregion Widget Manipulation

    #region Fetch Image on API
    /// <summary>
    /// Downloads the thumbnail of a photo and applies it to the first pending widget waiting for
    /// that image id.
    /// </summary>
    public static void DownloadUnsplashPhoto(UnsplashPhoto photo)
    {
        
        UnsplashPhotoSize size = UnsplashPhotoSize.Thumb;
        var downloader = new UnsplashDownloader();
        // The continuation runs on the synchronization context current at this call, so textures
        // and UI components are touched there rather than on a worker thread.
        downloader.DownloadPhotoAsync(photo, new Progress<float>(), size)
            .ContinueWith(t =>
            {

                if (t.IsCanceled)
                    {
                        Debug.Log("Download cancelled");
                          UserLogManager.Instance.AddLog("Download cancelled",
                                                     nameof(DownloadUnsplashPhoto),
                                                     "C:\\Users\\devuser\\OrbProjectManagement\\Assets\\Scripts\\Brainstorm\\LobbyManager.cs",
                                                     555);
                }
                else if (t.IsFaulted)
                    {
                        Debug.LogException(t.Exception);
                          UserLogManager.Instance.AddLog($"Download faulted: {t.Exception}",
                                                     nameof(DownloadUnsplashPhoto),
                                                     "C:\\Users\\devuser\\OrbProjectManagement\\Assets\\Scripts\\Brainstorm\\LobbyManager.cs",
                                                     560);
                }
                else
                {
                            // The aspect ratio is width over height, so a 200 by 100 thumbnail
                            // gives 2.
                            Texture2D texture2D = t.Result;
                             foreach (var pendingWidget in GalleryExampleScript.brainstormAndImageID)
                                {
                                    if (pendingWidget.imageID == photo.id)
                                    {
                                        pendingWidget.brainstormInfo.brainstormImage.texture = texture2D;
                                        pendingWidget.brainstormInfo.brainstormImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)texture2D.width / texture2D.height;
                                        // The loop stops right after Remove, so enumeration never
                                        // continues over the changed collection.
                                        GalleryExampleScript.brainstormAndImageID.Remove(pendingWidget);
                                        break;
                                    }
                                }
                }
                // Counts down the pending downloads, whatever their outcome; when the last one
                // finishes, any unmatched entries are cleared.
                GalleryExampleScript.brainstormNumber--;
                if (GalleryExampleScript.brainstormNumber == 0)
                {
                    GalleryExampleScript.brainstormAndImageID.Clear();
                }
                   
                }, TaskScheduler.FromCurrentSynchronizationContext()).LogExceptions();
    }

    #endregion Fetch Image on API

    #region Handle Keyboard
    /// <summary>
    /// Opens the shared on-screen keyboard bound to the field that was selected.
    /// </summary>
    private void OnInputFieldSelected(TMP_InputField inputField)
    {
        wsClient.gameManager.keyboardManager.OpenKeyboard(inputField);

    }

    private void OnInputFieldDeselected()
    {
        wsClient.gameManager.keyboardManager.CloseKeyboard();
    }
    
    #endregion
    /// <summary>
    /// Fills the right panel from a selected widget and makes its properties the current brainstorm
    /// for the later requests.
    /// </summary>
    public void UpdateBrainstormRightPanel(BrainstormInfo brainstorm)
    {
        actualBrainstormProperties = brainstorm.properties;
        if (rightPanelManager)
        {   
            rightPanelManager.ShowPanel();
        }
        lobbyBrainstormCode = brainstorm.properties.code;
        // Invitation state 1 shows the accept and decline buttons; any other state shows the join
        // button.
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1);
        organisatorName.text = brainstorm.organisatorName.text;
        creationDate.text = brainstorm.dateText.text;
        creationHour.text = brainstorm.hourText.text;
        brainstormName.text = brainstorm.brainstormName.text;
        // The status markers copy the widget's active flags instead of recomputing them from the
        // status id.
        wait.SetActive(brainstorm.wait.activeSelf);
        paused.SetActive(brainstorm.paused.activeSelf);
        started.SetActive(brainstorm.started.activeSelf);
        cancel.SetActive(brainstorm.cancel.activeSelf);
        // Only the tab that is open is reloaded for the new selection.
        if(participantsTab.activeSelf)
            GetParticipant();
        if(commentsTab.activeSelf)
            GetComment();
    }

    /// <summary>
    /// On mobile each widget carries its own participant and comment containers and invitation
    /// buttons, so the shared managers are pointed at the selected widget's objects before they are
    /// used.
    /// </summary>
    public void UpdateManagerOnLobbyMobile(BrainstormInfo brainstorm)
    {
        actualBrainstormProperties = brainstorm.properties;
        brainstormParticipantsManager.participantsParent = brainstorm.participantParent;
        brainstormCommentsManager.actualBrainstormCode = brainstorm.properties.code;
        brainstormCommentsManager.commentParent = brainstorm.commentParent.gameObject;
        brainstormCommentsManager.actualBrainstorm = brainstorm.gameObject;
        brainstormCommentsManager.scrollRect = brainstorm.commentParent.GetComponent<ScrollRectEx>();
        brainstormCommentsManager.commentAction = brainstorm.commentAction;
        brainstormCommentsManager.commentsInputField = brainstorm.commentInputField;
        brainstormInvitationManager.btnsObject = brainstorm.btnsObject;
        brainstormInvitationManager.btnJoin = brainstorm.btnJoin;
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1);
    }

    public void LeaveLobby()
    {
        DataEmit data = new DataEmit()
        {
            action = "leave entity",
        };
        // The leave message is sent before the scene changes, and the dashboard scene is chosen by
        // platform.
        wsClient.SendData(JsonUtility.ToJson(data));
        SceneManager.LoadScene(wsClient.gameManager.plateforme == "Desktop" ? "Dashboard" : "Dashboard - Mobile");
    }
}
