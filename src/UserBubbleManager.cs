using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the spawning, updating, and destruction of user-specific visual elements (bubbles) in the voting UI.
/// Handles comment icons, username display, and user representation during the vote phase.
/// </summary>
public class UserBubbleManager : MonoBehaviour
{
    public List<UserBubble> userBubbles = new List<UserBubble>();

    private GameObject usernameBubble;

    public GameObject prefabUserBubble;
    /// <summary>
    /// Sets the list of user bubbles to be managed.
    /// </summary>
    /// <param name="userBubbles">List of user bubbles to set.</param>
    public void SetUserBubbles(List<UserBubble> userBubbles)
    {
        this.userBubbles = userBubbles;
    }

    /// <summary>
    /// Sets the username bubble instance.
    /// </summary>
    /// <param name="instance">The username bubble instance.</param>
    public void SetUsernameBubble(GameObject instance)
    {
        this.usernameBubble = instance;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Finds the last user bubble that has its highlight enabled.
    /// </summary>
    /// <returns>The last highlighted user bubble, or null if none found.</returns>
    public UserBubble FindLastHighlight()
    {
        // Returns the first highlighted bubble in list order; ShowUserResponse keeps at most one
        // highlighted.
        foreach (UserBubble userBubble in this.userBubbles)
        {
            if (userBubble.highlightImg.enabled)
            {
                return userBubble;
            }
        }

        return null;
    }

    /// <summary>
    /// Removes the username bubble instance.
    /// </summary>
    public void RemoveUsernameBubble()
    {
        if (this.usernameBubble)
        {
            Destroy(this.usernameBubble);
        }
    }

    /// <summary>
    /// Spawns user bubbles for each participant in the vote.
    /// </summary>
    /// <param name="participants">The list of participants.</param>
    public void SpawnUserBubbles(List<VoteParticipant> participants)
    {
        // Old bubbles and the list are cleared before spawning so repeated calls don't duplicate
        // participants.
        DestroyAllChildren();

        RemoveUsernameBubble();

        foreach (var participant in participants)
        {
            UserBubble instance = Instantiate(this.prefabUserBubble, this.transform).GetComponent<UserBubble>();
            instance.SetId(participant.id);
            this.userBubbles.Add(instance);
        }
    }

    /// <summary>
    /// Destroys all child objects attached to the this.
    /// </summary>
    public void DestroyAllChildren()
    {
        // Destroy takes effect at frame end, so children still exist during this frame, but the
        // list is cleared right away.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        this.userBubbles.Clear();
    }

    /// <summary>
    /// Updates the comment icon for each user based on the votes provided.
    /// </summary>
    /// <param name="votes">List of votes.</param>
    public void ManageCommentIcon(List<Vote> votes)
    {
        foreach (Vote vote in votes)
        {

            // Votes from users without a bubble are skipped.
            UserBubble userBubble = this.userBubbles.Find(x => x.id == vote.idUser);
            if (userBubble)
            {
                // An empty comment hides the icon, so this call can also turn icons off.
                userBubble.iconComment.SetActive(vote.comment != "");
            }
        }
    }

    /// <summary>
    /// Updates the comment icon for the vote user associated with a specific user ID.
    /// </summary>
    /// <param name="id">The user ID to update the comment icon for.</param>
    public void ManageCommentIcon(int id)
    {
        // Only turns the icon on; an unknown id does nothing.
        UserBubble userBubble = this.userBubbles.Find(x => x.id == id);

        if (userBubble)
        {
            userBubble.iconComment.SetActive(true);
        }
    }

}
