/*
 * Builds the member list in the brainstorm panel and turns its toggles and role dropdowns into
 * JSON strings for the API. SpawnMember adds one MemberSelector per contact in a JSON array,
 * skipping the logged-in member, and ClearChild empties both the hierarchy and memberSelectors.
 * The Get methods walk memberSelectors and return either the selected members for a new
 * brainstorm, or the added, role-changed and untoggled members compared against an existing
 * participant list. Each result is a hand-built array such as [{"idMb":7,"idBrRl":2}], and "[]"
 * when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;

public class MemberSelectorManager : MonoBehaviour
{
    [Serializable]
    public class Member
    {
        public int idMember;
        public string lastname;
        public string firstname;
        /// <summary>
        /// Nullable so a member without a team leader can be represented.
        /// </summary>
        public int? idTeamLeader;
        public string libEntityRole;
    }

    [Serializable]
    public class MemberList
    {
        public List<Member> members = new List<Member>();
    }
    public GameObject prefabMember;
    public List<MemberSelector> memberSelectors = new List<MemberSelector>();
    private GameManager gameManager;
    void Start()
    {
        // Removes whatever children the object starts with, before any members are spawned.
        ClearChild();
        gameManager = FindFirstObjectByType<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClearChild()
    {
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, while memberSelectors is cleared at
            // once.
            Destroy(child.gameObject);
        }
        memberSelectors.Clear();
    }

    public void SpawnMember(string json)
    {
        // SpawnMember can run before Start has found the GameManager, so it is looked up here if
        // still missing.
        if (gameManager == null)
        {
            gameManager = FindFirstObjectByType<GameManager>();
        }
        JArray response = JArray.Parse(json);
        List<string> contacts = new List<string>();

        foreach (JToken contact in response)
        {
            contacts.Add(contact.ToString());
        }
        
        foreach (string contactJson in contacts)
        {
            JObject contactData = JObject.Parse(contactJson);
            // Both ids are parsed as integers, so a non-numeric id throws; the logged-in member is
            // left out of the list.
            if (int.Parse(contactData["idMember"].ToString()) != int.Parse(gameManager.idMember))
            {
                GameObject newMember = Instantiate(prefabMember, transform);
                MemberSelector memberSelector = newMember.GetComponent<MemberSelector>();
                memberSelector.idMember = int.Parse(contactData["idMember"].ToString());
                memberSelector.SetText(contactData["firstname"] + " " + contactData["lastname"]);

                memberSelectors.Add(memberSelector);
            }
        }
    }

    public string GetSelectedMembers()
    {
        string selectedMembers = "[";
        foreach (MemberSelector memberSelector in memberSelectors)
        {
            if (memberSelector.toggle.isOn == true)
            {
                // Dropdown index 1 maps to role 2, while index 0 and any other index map to role
                // 3.
                int role = memberSelector.dropdown.value;
                if (role == 0)
                {
                    role = 3;
                }
                else if (role == 1)
                {
                    role = 2;
                }
                else
                {
                    role = 3;
                }

                // Each entry ends with a comma, and the last one is trimmed below.
                selectedMembers += "{\"idMb\":" + memberSelector.idMember.ToString() + ",\"idBrRl\":" + role.ToString() + "},";
            }
        }
        // With no entries the string is still just "[" of length 1, so nothing is trimmed and "[]"
        // is returned.
        if (selectedMembers.Length > 1)
        {
            selectedMembers = selectedMembers.Remove(selectedMembers.Length - 1);
        }
        selectedMembers += "]";
        return selectedMembers;
    }

    public string GetAddedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string addedMembers = "[";
        foreach (MemberSelector memberSelector in memberSelectors)
        {
            // Only members toggled on who are not yet participants are added, with the same role
            // mapping as GetSelectedMembers.
            if (memberSelector.toggle.isOn == true && !participants.Exists(x => x.idMember == memberSelector.idMember))
            {
                int role = memberSelector.dropdown.value;
                if (role == 0)
                {
                    role = 3;
                }
                else if (role == 1)
                {
                    role = 2;
                }
                else
                {
                    role = 3;
                }

                addedMembers += "{\"idMb\":" + memberSelector.idMember.ToString() + ",\"idBrRl\":" + role.ToString() + "},";
            }
        }
        if (addedMembers.Length > 1)
        {
            addedMembers = addedMembers.Remove(addedMembers.Length - 1);
        }
        addedMembers += "]";
        Debug.Log("Added participants : " + addedMembers);
        return addedMembers;
    }

    public string GetUpdatedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string updatedMembers = "[";
        foreach (MemberSelector memberSelector in memberSelectors)
        {
            // The stored role is a dropdown index too (CreateBrainstormPanel.ReceiveParticipant
            // maps it); the value sent is the mapped role.
            if (memberSelector.toggle.isOn == true && participants.Exists(x => x.idMember == memberSelector.idMember && x.idBrainstormRole != memberSelector.dropdown.value))
            {
                int role = memberSelector.dropdown.value;
                if (role == 0)
                {
                    role = 3;
                }
                else if (role == 1)
                {
                    role = 2;
                }
                else
                {
                    role = 3;
                }

                updatedMembers += "{\"idMb\":" + memberSelector.idMember.ToString() + ",\"idBrRl\":" + role.ToString() + "},";
            }
        }
        if (updatedMembers.Length > 1)
        {
            updatedMembers = updatedMembers.Remove(updatedMembers.Length - 1);
        }
        updatedMembers += "]";
        Debug.Log("Updated participants : " + updatedMembers);
        return updatedMembers;
    }

    public string GetRemovedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string removedMembers = "[";
        foreach (MemberSelector memberSelector in memberSelectors)
        {
            // Members toggled off who are still participants are removed; only their id is sent,
            // with no role.
            if (memberSelector.toggle.isOn == false && participants.Exists(x => x.idMember == memberSelector.idMember))
            {
                removedMembers += "{\"idMb\":" + memberSelector.idMember.ToString() + "},";
            }
        }
        if (removedMembers.Length > 1)
        {
            removedMembers = removedMembers.Remove(removedMembers.Length - 1);
        }
        removedMembers += "]";
        Debug.Log("Removed participants : " + removedMembers);
        return removedMembers;
    }
}
