/*
 * Handles the user's reply to the invitation on the brainstorm selected in the lobby, identified
 * by lobbyManager.actualBrainstormProperties.idBrainstorm. Accepting posts invitation state 2 to
 * the updateInvState endpoint at once. Declining first opens DeleteManager's confirmation panel
 * and posts state 3 only when that panel calls DeclineInvitation back. On success, accept stores
 * state 2 locally and shows the join button, while decline removes the brainstorm's widget from
 * the lobby. SetStateBtn chooses between the accept/decline buttons and the join button.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class InvitationManager : MonoBehaviour
{
    public DeleteManager deleteManager;
    public LobbyManager lobbyManager;
    public GameObject btnsObject;
    public GameObject btnJoin;

    /// <summary>
    /// Exactly one of the two is visible: the reply buttons while invited, the join button
    /// otherwise.
    /// </summary>
    public void SetStateBtn(bool isInvited)
    {
        btnsObject.SetActive(isInvited);
        btnJoin.SetActive(!isInvited);
    }

    public void AcceptInvitation()
    {
        // The reply buttons are hidden before the request; only the accept callback brings the
        // join button back.
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> acceptArgument = new SerializableDictionary<string, string>();
        acceptArgument.Add("idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString());
        acceptArgument.Add("idInvState", "2");
        ApiManager.Instance.SendRequestWithArguments("/v1/entity/brainstorms/participants/updateInvState.php", CallbackAccept, acceptArgument);
    }

    public void AskDeclineInvitation()
    {
        // DeclineInvitation is passed as the confirm action, so nothing is sent unless the
        // confirmation panel invokes it.
        deleteManager.SetInfo(lobbyManager.actualBrainstormProperties.idBrainstorm.ToString(), DeclineInvitation);
        deleteManager.ShowPanel();
    }

    public void DeclineInvitation(string data)
    {
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> declineArgument = new SerializableDictionary<string, string>();
        declineArgument.Add("idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString());
        declineArgument.Add("idInvState", "3");
        ApiManager.Instance.SendRequestWithArguments("/v1/entity/brainstorms/participants/updateInvState.php", CallbackDecline, declineArgument);
    }

    public void CallbackAccept(string message, SerializableDictionary<string, string> argument)
    {
        Debug.Log("Invitation accepted " + message);
        lobbyManager.actualBrainstormProperties.idInvState = 2;
        btnJoin.SetActive(true);
    }

    public void CallbackDecline(string message, SerializableDictionary<string, string> argument)
    {
        Debug.Log("Invitation declined " + message);
        JObject roomInfo = new JObject();
        // The id is read back from the request arguments handed to the callback;
        // DeleteBrainstormWidget needs only idBrainstorm.
        roomInfo["idBrainstorm"] = argument["idBrainstorm"];
        lobbyManager.DeleteBrainstormWidget(roomInfo);
    }
}
