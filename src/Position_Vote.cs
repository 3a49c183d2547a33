/*
 * Finds the scene's VotePhase and VotePanel by type in Start, replacing any values assigned in the
 * Inspector, and keeps a public list of VoteToken components.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Position_Vote : MonoBehaviour
{
    #region Manager
    [Header("Manager")]
    public VotePhase voteManager;
    public VotePanel votePanel;
    #endregion

    #region Object

    public List<VoteToken> tokens = new();
    [Header("Object")]
    private GameObject voteToken;

    #endregion
    
    #region Start
    private void Start() {
        voteManager = FindObjectOfType<VotePhase>();
        votePanel = FindObjectOfType<VotePanel>();
    }
    #endregion
}
