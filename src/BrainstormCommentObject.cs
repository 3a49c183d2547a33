/*
 * Holds inspector references for one comment's UI. It has a classic layout, and an answer layout
 * that also shows the text being answered, plus reactions, a menu anchor and the comment's data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BrainstormCommentObject : MonoBehaviour
{
    [Header("Classic components")]
    public GameObject classicComment;
    public TextMeshProUGUI classicName;
    public TextMeshProUGUI classicCommentText;

    [Header("Answer components")]
    public GameObject answerComment;
    
    public TextMeshProUGUI answerName;
    public TextMeshProUGUI answerCommentText;
    public TextMeshProUGUI textToAnswer;

    [Header("Other comment components")]
    public GameObject reactionParent;
    public RectTransform menuAnchor;
    public BrainstormCommentReaction commentReaction;

    public BrainstormCommentProperties properties;
}
