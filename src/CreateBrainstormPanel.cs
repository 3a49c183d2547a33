/*
 * Drives a Unity UI panel used both to create and to edit a brainstorm: its theme, date, hour,
 * five-minute slot, background, an Unsplash photo, and participants with roles. GetMembers stores
 * the raw member list, which Start hands to the member selector. SetData fills the fields from an
 * existing brainstorm and requests its participants. The reply ticks the matching selectors and
 * rebuilds the participants list. ResetPanel instead clears everything and sets the current time,
 * rounded up. The isCreating flag decides whether ValidateInfo asks the lobby manager to create or
 * to update.
 */
using System.Collections.Generic;
using TMPro;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// @Description: Create panel to create Brainstorm
/// </summary>
public class CreateBrainstormPanel : MonoBehaviour
{

    [SerializeField] private Image closeImage = null;
    [SerializeField] private FlexibleAnimationController fondPanel;
    [SerializeField] private FlexibleAnimationController createBrainstormPanel;
    [SerializeField] private RectTransform fondPanelRectTransform;
    /// <summary>
    /// Read by ValidateInfo to choose between create and update; only SetModeCreation changes it,
    /// and it defaults to true in code.
    /// </summary>
    [SerializeField] private bool isCreating=true;
    [SerializeField] private LobbyManager lobbyManager;

    [Header("CreateBrainstormPanel")] 
    public RawImage brainstormImage;
    public TMP_InputField brainstormTheme;
    public ChooseBrainstormBkgd chooseBrainstormBkgd;
    public TMP_InputField brainstormDate;
    public TMP_Dropdown brainstormHour;
    public TMP_Dropdown brainstormMinute;

    public MemberSelectorManager memberSelectorManager;

    /// <summary>
    /// Set only by CallbackMember and read once in Start; it is null until that response has
    /// arrived.
    /// </summary>
    private string jsonMembers;

    /// <summary>
    /// Rebuilt on every participants reply, because ReceiveParticipant clears it before adding.
    /// </summary>
    public List<BrainstormParticipantsProperties> participants = new List<BrainstormParticipantsProperties>();

    [Header("Unsplash")] 
    [SerializeField] private GalleryExampleScript galleryExampleScript;
    [SerializeField] private GameObject preview;
    [SerializeField] private GameObject container;
    [SerializeField] private GameObject viewportContent;

    private void Start()
    {
        // Start runs once, on first activation, so members that arrive after that are not spawned
        // here.
        memberSelectorManager.SpawnMember(jsonMembers);
    }

    public void OpenUnsplash()
    {
        container.SetActive(true);
        // A child count of one means only the loading indicator is left, as ResetPanel leaves it,
        // so random photos are fetched again; otherwise earlier results stay.
        if (viewportContent.transform.childCount == 1)
        {
            galleryExampleScript.LoadRandomsPhoto();
        }
    }
    
    public bool GetIsCreating()
    {
        return isCreating;
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void SetModeCreation(bool value)
    {
        isCreating = value;
    }

    public void ValidateInfo()
    {
        if (GetIsCreating())
        {
            lobbyManager.CreateBrainstormOnBDD();
        }
        else
        {
            lobbyManager.UpdateBrainstormOnBDD();
        }
    }

    public void SetData(BrainstormProperties properties)
    {
        brainstormTheme.text = properties.name;
        // Clears what the brainstorm edited before chose; ReceiveParticipant ticks this one's members.
        ClearChoices();
        // Expects a space between date and time, the date as year-month-day and the time as
        // hour:minute; any other shape makes the indexing or int.Parse throw.
        var dateAndTime = properties.brainstormDate.Split(' ');
        var dateParts = dateAndTime[0].Split('-');
        var timeParts = dateAndTime[1].Split(':');


        // Reordered to day-month-year, the same form ResetPanel writes.
        brainstormDate.text = dateParts[2] + "-" + dateParts[1] + "-" + dateParts[0];
        // Hour and minute become dropdown indexes: 14:35 gives hour index 14 and minute index 35 /
        // 5 = 7, and 37 also gives 7 because the division rounds down.
        brainstormHour.value = int.Parse(timeParts[0]);
        brainstormMinute.value = int.Parse(timeParts[1])/5;

        var param = new SerializableDictionary<string, string>
        {
            { "idBrainstorm", properties.idBrainstorm.ToString() },
        };

        // The background id minus one is passed, so id 1 selects index 0.
        chooseBrainstormBkgd.SetBackground(properties.idBrainstormBackground-1);
        
        // The reply arrives later through ReceiveParticipant, after the fields above are already
        // shown.
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants.php",
            ReceiveParticipant, param);
    }

    public void ReceiveParticipant(string data)
    {
      
        // Each element is turned back into text here and parsed again below as an object.
        var participantArray = JArray.Parse(data);
        List<string> json = new List<string>();
        foreach (var participant in participantArray)
        {
            json.Add(participant.ToString());
        }
        
        participants.Clear();
        
        foreach (var jsonLine in json)
        {
            JObject participantObject = JObject.Parse(jsonLine);
            BrainstormParticipantsProperties newParticipant = new BrainstormParticipantsProperties
            {
                idMember = (int)participantObject["idMember"],
                lastName = participantObject["lastname"]?.ToString(),
                firstName = participantObject["firstname"]?.ToString(),
                idInvitationState = (int)participantObject["idInvitationState"],
                libInvitationState = participantObject["libInvitationState"]?.ToString(),
                idBrainstormRole = (int)participantObject["idBrainstormRole"],
                libBrainstormRole = participantObject["libBrainstormRole"]?.ToString()
            };

            foreach (var selector in memberSelectorManager.memberSelectors)
            {
                if (newParticipant.idMember == selector.idMember)
                {
                    selector.toggle.isOn = true;
                    // Server role 2 becomes dropdown index 1, and 3 or any other id becomes 0. The
                    // index overwrites the stored role, so matched entries keep the index while
                    // unmatched ones keep the server id.
                    switch (newParticipant.idBrainstormRole)
                    {
                        case 3:
                            newParticipant.idBrainstormRole = 0;
                            break;
                        case 2:
                            newParticipant.idBrainstormRole = 1;
                            break;
                        default:
                            newParticipant.idBrainstormRole = 0;
                            break;
                    }
                    selector.dropdown.value = newParticipant.idBrainstormRole;
                }
            }

            // Participants with no matching selector are still added to the list.
            participants.Add(newParticipant);
        }
    }

    public void ResetPanel()
    {
        // Nothing is reset while the panel is shown, so only a hidden panel gets cleared.
        if (gameObject.activeSelf)
        {
            return;
        }
        brainstormTheme.text = "";
        ClearChoices();

        // Walks backwards, removing gallery results but keeping the child named LoadingIndicator,
        // which is what OpenUnsplash checks for.
        for (int i = viewportContent.transform.childCount-1 ; i >= 0; i --)
        {
            if (viewportContent.transform.GetChild(i).transform.name != "LoadingIndicator")
            {
                Destroy(viewportContent.transform.GetChild(i).gameObject);
            }
        }

        //Date
        brainstormDate.text = DateTime.Now.ToString("dd-MM-yyyy");
        brainstormHour.value = DateTime.Now.Hour;

        //Heure et minutes
        var minutesNowInt = DateTime.Now.Minute;

        // Rounds up to the next five-minute slot: 47 gives (9 + 1) * 5 = 50, index 10. A value of
        // 58 gives 60, which rolls over to minute 0 of the next hour. At hour 23 it also moves to
        // tomorrow's date, with the hour wrapping to 0.
        if (minutesNowInt % 5 != 0)
        {
            minutesNowInt = (minutesNowInt / 5 + 1) * 5;

            if (minutesNowInt == 60)
            {
                minutesNowInt = 0;
                
                if (brainstormHour.value == 23)
                {
                    brainstormDate.text = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
                }
                
                brainstormHour.value = (brainstormHour.value + 1) % 24;
            }
        }
        
        brainstormMinute.value = minutesNowInt / 5;
        
        // The size is a struct, so the copy is changed and then set back on the frame.
        var fondRect = fondPanelRectTransform.sizeDelta;

        // Only the animated dimensions go back to their start size; the others keep their current
        // value.
        if (fondPanel.animateOnWidth)
        {
            fondRect.x = fondPanel.startWidth; 
        }

        if (fondPanel.animateOnHeight)
        {
            fondRect.y = fondPanel.startHeight;
        }
        fondPanelRectTransform.sizeDelta = fondRect;
    }

    /// <summary>
    /// No photo chosen and its preview hidden; every member unticked, with the first role.
    /// </summary>
    private void ClearChoices()
    {
        galleryExampleScript.actualPhotoID = string.Empty;
        preview.SetActive(false);
        foreach (var selector in memberSelectorManager.memberSelectors)
        {
            selector.toggle.isOn = false;
            selector.dropdown.value = 0;
        }
    }

    public void GetMembers()
    {
        ApiManager.Instance.SendRequest("/v1/entity/members.php", CallbackMember);
    }

    public void CallbackMember(string json)
    {
        Debug.Log(json);
        // Only stored here; members are spawned from it in Start.
        jsonMembers = json;
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        // The background panel animates closed only when it is wider than 495 units.
        if (fondPanelRectTransform.rect.width > 495)
        {
            fondPanel.SetAnimationState(false);
        }
        // Uses Unity's object check: when no animation controller is assigned, the panel is simply
        // deactivated instead.
        if (createBrainstormPanel)
        {
            createBrainstormPanel.SetAnimationState(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void EnterCloseBtn()
    {
        // Hover colour for the close image; ExitCloseBtn restores white.
        closeImage.color = Color.red;
    }

    public void ExitCloseBtn()
    {
        closeImage.color = Color.white;
    }
}
