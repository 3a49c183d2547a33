using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the selection and validation of different voting models, including KANO, SWOT, POID/TOP, and YN models.
/// </summary>
public class ModelPicker : MonoBehaviour
{
    public List<GameObject> models = new List<GameObject>();

    public GameObject modelImg;

    public Button validateButton;

    public Button cancelButton;

    public VoteManager voteManager;

    private VoteModelType actualModelType;

    [Header("Manager Vote")]
    public TMP_Dropdown TypeDd;

    public TMP_Dropdown TimerDd;

    public TMP_InputField titleInput;

    public SubjectSelector subjectSelector;
  
    public FlexibleAnimationController animationController;

    public Color greenColor;


    /// <summary>
    /// Changes the displayed model image and updates the validation button based on selected model type.
    /// </summary>
    public void ChangeModel(Sprite sprite, VoteModelType type)
    {
        this.validateButton.interactable = true;
        // Index 1 assumes the validate button has at least two LightDarkObject components among
        // its children.
        this.validateButton.transform.GetComponentsInChildren<LightDarkObject>()[1].enabled = true;
        this.validateButton.transform.GetComponentInChildren<TextMeshProUGUI>().color = greenColor;

        this.modelImg.GetComponent<Image>().sprite = sprite;

        // Remembered until ValidModel, which sends it as the room's model type.
        this.actualModelType = type;
    }

    /// <summary>
    /// Unselects all model buttons except the one pressed.
    /// </summary>
    public void UnselectButtons(GameObject modelPressed)
    {
        foreach (var model in this.models)
        {
            if (model != modelPressed)
            {
                model.GetComponent<Model>().UnselectModel();
            }
        }
    }

    /// <summary>
    /// Validates the selected model and starts the voting phase.
    /// </summary>
    public void ValidModel()
    {
        // The vote type is read first because the timer duration depends on it.
        this.voteManager.voteManagerData.voteType = GetTypeVoteSelected();

        this.voteManager.votePanel.timerDuration = GetTimerDuration(this.voteManager.voteManagerData.voteType);

        // The room is opened before joining, so the model and vote type are already stored when
        // the vote phase starts.
        OpenVoteRoom(this.voteManager.voteManagerData.voteType, this.actualModelType, this.voteManager.votePanel.timerDuration);

        this.voteManager.votePhase.JoinVote();
    }

  
    public void CancelModel()
    {
        this.voteManager.animationControllerBackground.SetAnimationState(false, this.voteManager.SetStatePlayerMovement);
    }


    /// <summary>
    /// Gets the selected type of vote.
    /// </summary>
    /// <returns>The selected <see cref="VoteType"/>.</returns>
    public VoteType GetTypeVoteSelected()
    {
        return (VoteType)this.TypeDd.value;
    }

    /// <summary>
    /// Gets the duration for the timer based on the selected voting type.
    /// </summary>
    /// <param name="type">The type of voting.</param>
    /// <returns>The duration of the timer in seconds.</returns>
    public int GetTimerDuration(VoteType type)
    {
        // Keeps only the digits of the dropdown label, for example "30 s" gives 30; a label with
        // no digits makes int.Parse throw.
        string result = string.Empty;

        string seconds = TimerDd.options[TimerDd.value].text;

        foreach (char c in seconds)
        {
            if (char.IsDigit(c))
            {
                result += c;
            }
        }

        switch (type)
        {
            case VoteType.OBO:
                return int.Parse(result);
            case VoteType.ALL:
                // In ALL mode, one timer covers every subject, so for example 30 s with 4 subjects
                // gives 120 s.
                return int.Parse(result) * this.voteManager.voteManagerData.subjects.Count;
            default:
                return 10;
        }
    }

    /// <summary>
    /// Opens a vote room with the specified vote type, model type, and timer duration.
    /// Sends a request to create a new vote room.
    /// </summary>
    public void OpenVoteRoom(VoteType voteType, VoteModelType modelType, int timerMax)
    {

        this.voteManager.voteManagerData.SetModelVote(modelType);

        this.voteManager.voteManagerData.SetTypeVote(voteType);
        // Define the vote room parameters
        OpenRoomProperties room = new OpenRoomProperties
        {
            voteType = voteType.ToString(),
            modelType = modelType,
            subjects = voteManager.voteManagerData.subjects,
            timerMax = timerMax,
            idVoteViewer = voteManager.voteManagerData.idVoteViewer,
            title = (this.titleInput.text == "" ? "No title" : this.titleInput.text)
        };

        // Cleared after capture so the next room starts with an empty title field.
        this.titleInput.text = string.Empty;

        this.voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, room.title);
        // Create the JSON string and send the request
        string jsonString = JsonUtility.ToJson(room);
        this.voteManager.wsClient.CreateRequest("openRoomVote", jsonString);
    }

}
