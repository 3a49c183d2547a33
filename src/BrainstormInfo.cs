/*
 * Drives one brainstorm entry in the lobby list. Start finds the scene managers, and on desktop
 * wires the entry's button to open the right panel and load the comments. SetBrainstormInfo fills
 * the labels from a BrainstormProperties and may queue the background image with
 * GalleryExampleScript. ShowOptions drives the same panel path by hand, then places and opens the
 * shared options menu at the pin. The invitation methods forward to the lobby's invitation
 * manager.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BrainstormInfo : MonoBehaviour
{
    public BrainstormProperties properties;
    public RawImage brainstormImage;
    public List<BrainstormCommentProperties> commentsList;
    public BrainstormCommentsManager brainstormCommentsManager;
    public BrainstormOptionsManager brainstormOptionsManager;

    private KeyboardManager keyboardManager;
    private LobbyManager lobbyManager;
    
    /// <summary>
    /// Looks up the managers by type, so each manager must exist in the scene before this runs.
    /// Click listeners are added only on desktop, and they run in the order they are added.
    /// </summary>
    public void Start()
    {
        brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
        brainstormOptionsManager = FindFirstObjectByType<BrainstormOptionsManager>();
        lobbyManager = FindFirstObjectByType<LobbyManager>();
        keyboardManager = FindFirstObjectByType<KeyboardManager>();

        if(lobbyManager.wsClient.plateforme == "Desktop")
        {
            Button thisButton = GetComponent<Button>();
            thisButton.onClick.AddListener(
                delegate () { lobbyManager.UpdateBrainstormRightPanel(this); }
            );
            thisButton.onClick.AddListener(
                delegate () { lobbyManager.rightPanel.SetActive(true); }
            );
            thisButton.onClick.AddListener(
                delegate () { lobbyManager.rightPanel.transform.GetChild(1).gameObject.SetActive(true); }
            );

            thisButton.onClick.AddListener(
                delegate () { brainstormCommentsManager.ClickOnBrainstorm(properties.code, gameObject); }
            );
            thisButton.onClick.AddListener(
                delegate () { lobbyManager.widgetSelectFeedBack.SetSelectFeedBack(transform); }
            );
            // Hides any options menu left open by an earlier ShowOptions call.
            thisButton.onClick.AddListener(
                delegate () { brainstormOptionsManager.SetActiveOptions(false); }
            );
        }
    }

    /// <summary>
    /// Sets brainstorm details, including date, name and comments, and loads the background image on desktop.
    /// </summary>
    public void SetBrainstormInfo(BrainstormProperties roomProperties, BrainstormStatus status)
    {
        properties = roomProperties;
        brainstormName.text = roomProperties.name;
        
        // Keeps a reference to the room's list rather than a copy, so changes made through either
        // one are seen by both.
        commentsList = roomProperties.comments.commentsList;

        // Time
        DateTime brainstormDate = DateTime.Parse(roomProperties.brainstormDate);
        dateText.text = brainstormDate.ToString("d");
        hourText.text = brainstormDate.ToString("t");
        organisatorName.text = roomProperties.organisatorName;

        // Gérer tool en fonction du role du membre
        tool.SetActive(roomProperties.idBrainstormRole == 1);

        // Unity calls Start before the first frame, not on Instantiate, so this can run before
        // Start has found the comments manager.
        if(!brainstormCommentsManager)
        {
            brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
        }

        // An imageID needs at least two characters before a background load is attempted on
        // desktop; an empty or one-character id is skipped.
        if(brainstormCommentsManager.gameManager.plateforme == "Desktop" && roomProperties.imageID.Length > 1)
        {
            SetImageBackground(roomProperties.imageID);
        }
    }

    /// <summary>
    /// Adds this entry and the id to GalleryExampleScript's static pending list and raises its
    /// counter before the load starts. This gives OnPhotoLoaded an entry to match the photo to.
    /// </summary>
    public void SetImageBackground(string imageID)
    {
        BrainstormAndimageID pendingPhoto = new BrainstormAndimageID();

        pendingPhoto.brainstormInfo = gameObject.GetComponent<BrainstormInfo>();
        pendingPhoto.imageID = imageID;
        GalleryExampleScript.brainstormAndImageID.Add(pendingPhoto);
        ++GalleryExampleScript.brainstormNumber;
        GalleryExampleScript.LoadPhotoById(imageID, GalleryExampleScript.OnPhotoLoaded);
    }

    /// <summary>
    /// On desktop, repeats the button's panel steps. On every platform, it then hands this entry to
    /// the options manager, moves the menu into this entry's parent at the pin, and loads the
    /// comments.
    /// </summary>
    public void ShowOptions()
    {
        if(lobbyManager.wsClient.plateforme == "Desktop")
        {
            lobbyManager.widgetSelectFeedBack.SetSelectFeedBack(transform);
            lobbyManager.UpdateBrainstormRightPanel(this);
            lobbyManager.rightPanel.SetActive(true);
            lobbyManager.rightPanel.transform.GetChild(1).gameObject.SetActive(true);
        }

        // Set first, so that the options shown afterwards act on this entry.
        brainstormOptionsManager.SetBrainstormInfoRef(this);
        Vector2 childPosition = transform.parent.GetComponent<ScrollRectEx>().content.anchoredPosition;
        brainstormOptionsManager.SetParent(transform.parent);
        // The menu opens at the pin's world position.
        brainstormOptionsManager.SetPositionOptions(pin.position);
        brainstormOptionsManager.SetActiveOptions(true);
        brainstormCommentsManager.ClickOnBrainstorm(properties.code, gameObject);
    }

    public void RefuseInvMobile()
    {
        // Acts on the invitation manager's own state; no data from this entry is passed.
        lobbyManager.brainstormInvitationManager.AskDeclineInvitation();
    }

    public void AcceptInvMobile()
    {
        lobbyManager.brainstormInvitationManager.AcceptInvitation();
    }
    
    #region Variables
    /*Components*/
    [Header("TMP")]
    public TextMeshProUGUI brainstormName;

    public TextMeshProUGUI dateText;
    public TextMeshProUGUI hourText;
    public TextMeshProUGUI organisatorName;

    [Header("GameObject")]
    public GameObject wait;

    public GameObject paused;
    public GameObject started;
    public GameObject cancel;

    public Button joinBrainstormMobile;
    public GameObject tool;

    /// <summary>
    /// Anchor point used by ShowOptions to place the options menu.
    /// </summary>
    public Transform pin;

    [Header("Participant")]
    public Button ongletParticipant;

    public Transform participantParent;

    [Header("Comment")]
    public Button ongletCommentBtn;

    public Button sendCommentBtn;
    public Transform commentParent;
    public SetCommentMenu commentAction;
    public TMP_InputField commentInputField;
    public EventTrigger deleteEventTrigger;

    [Header("Invitation")]
    public GameObject btnsObject;

    public GameObject btnJoin;
    #endregion
}
