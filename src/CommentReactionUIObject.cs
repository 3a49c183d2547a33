/*
 * Links a reaction button to its reaction data and icon image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommentReactionUIObject : MonoBehaviour
{
    public ReactionProperties reactionProperties;
    public Image reactionImage;
}
