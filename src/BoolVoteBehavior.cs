using TMPro;
using UnityEngine;

/// <summary>
/// One subject's yes/no box in a YN vote.
/// </summary>
public class BoolVoteBehavior : MonoBehaviour
{
    public TextMeshProUGUI subjectText;

    public void SetSubjectText(string text)
    {
        subjectText.text = text;
    }
}
