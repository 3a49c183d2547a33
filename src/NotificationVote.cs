using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the notification display and user interactions related to voting in the game.
/// </summary>
public class NotificationVote : MonoBehaviour
{
    public VoteManager voteManager;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Handles the user's choice to join the vote and initiates the voting process.
    /// </summary>
    public void JoiningVote()
    {
        // The notification hides itself, and animations are reset before joining so panels start
        // from their initial state.
        this.gameObject.SetActive(false);
        this.voteManager.Reset();
        this.voteManager.votePhase.JoinVote();

    }

}
