using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists the selected brainstorm's participants, one row each, under participantsParent.
/// </summary>
public class BrainstormParticipantsManager : MonoBehaviour
{
    public Transform participantsParent;
    public GameObject participantPrefab;

    /// <summary>
    /// Expects the participants.php array: idMember, firstname, lastname, libBrainstormRole.
    /// </summary>
    public void ParticipantReceived(string json)
    {
        foreach (Transform child in participantsParent)
        {
            Destroy(child.gameObject);
        }
        foreach (JToken participant in JArray.Parse(json))
        {
            GameObject row = Instantiate(participantPrefab, participantsParent);
            row.SetActive(true);
            row.GetComponentInChildren<TextMeshProUGUI>(true).text = participant["firstname"] + " " + participant["lastname"] + " - " + participant["libBrainstormRole"];
        }
    }
}
