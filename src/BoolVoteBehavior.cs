using TMPro;
using UnityEngine;

/// <summary>
/// One subject's yes/no box in a YN vote: its answers go to the vote it is in.
/// </summary>
public class BoolVoteBehavior : MonoBehaviour
{
    public TextMeshProUGUI subjectText;

    public void SetSubjectText(string text)
    {
        subjectText.text = text;
    }

    public void AnswerYes()
    {
        GetComponentInParent<VoteBool>().ValidVote(true);
    }

    public void AnswerNo()
    {
        GetComponentInParent<VoteBool>().ValidVote(false);
    }
}
