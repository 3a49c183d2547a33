/*
 * Manages the waiting room's participant list, keeping voteManagerData.participants and the
 * on-screen rows in step. Add, Set and Remove change the shared list and then the matching rows,
 * while the Prefab methods touch only the rows. The two TurnOn methods switch between the
 * organiser's Start and Cancel buttons and a participant's Leave button.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WaitingRoom : MonoBehaviour
{
    public VoteManager_Data voteManagerData;
    public Transform panel;
    public GameObject prefabUserRoom;
    public GameObject btnCancel;
    public GameObject btnStart;
    public GameObject btnLeave;

    public FlexibleAnimationController animationControllerShow;
    public FlexibleAnimationController animationControllerHide;

    private List<UserWaitingProp> userList = new List<UserWaitingProp>();


    public void AddParticipant(VoteParticipant participant)
    {
        voteManagerData.participants.Add(participant);
        AddParticipantPrefab(participant.id, participant.name);
    }

    public void SetParticipants(List<VoteParticipant> participants)
    {
        
       // The caller's list instance is assigned, not copied, so later edits through either
       // reference are shared.
       voteManagerData.participants = participants;
       ClearListParticipantPrefab();

       foreach (var participant in participants)
       {
          AddParticipantPrefab(participant.id, participant.name);
       }
    }

    public void RemoveParticipant(int id)
    {
        voteManagerData.participants.Remove(voteManagerData.participants.Find(x => x.id == id));
        RemoveParticipantPrefab(id);
    }

    /// <summary>
    /// For local application
    /// </summary>
    /// <param name="idUser"></param>
    /// <param name="name"></param>
    public void AddParticipantPrefab(int idUser, string name)
    {
        GameObject userProp = Instantiate(prefabUserRoom, transform);
        // SetParent keeps the world position from instantiation under this transform while moving
        // the row into panel.
        userProp.transform.SetParent(panel);

        // Get Data
        UserWaitingProp userWaitingProp = userProp.GetComponent<UserWaitingProp>();
        userWaitingProp.idUser = idUser;
        userWaitingProp.txtUserName.text = name;

        // Add Data
        userList.Add(userWaitingProp);
    }

    public void RemoveParticipantPrefab(int idUser)
    {
        UserWaitingProp user = userList.Find(x => x.idUser == idUser);
        // Unity's bool conversion skips both a missing row and one that is already destroyed.
        if(user){
            userList.Remove(user);
            Destroy(user.gameObject);
        }
    }

    /// <summary>
    /// For local application
    /// </summary>
    public void ClearListParticipantPrefab()
    {
        foreach (var user in userList)
        {
            Destroy(user.gameObject);
        }
        
        // Destroy only takes effect at the end of the frame, so the list is cleared right away,
        // and new rows can be added in the same call.
        userList.Clear();
        
    }

    public void TurnOnButtonOrganisator()
    {
        btnLeave.SetActive(false);
        btnCancel.SetActive(true);
        btnStart.SetActive(true);
    }

    public void TurnOnButtonUser()
    {
        btnLeave.SetActive(true);
        btnCancel.SetActive(false);
        btnStart.SetActive(false);
    }

}
