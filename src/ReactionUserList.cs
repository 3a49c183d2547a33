/*
 * Fills the reaction user panel: AddReactionUserList shows the reaction's sprite and appends one
 * row per user id, and RemoveReactionUserList destroys every child of this transform. Adding only
 * appends, so callers clear the rows first when the panel is already showing a list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReactionUserList : MonoBehaviour
{
    [SerializeField]
    private GameObject userPrefab;
    [SerializeField]
    private TextMeshProUGUI emojiText;
    [SerializeField]
    private SpriteRenderer emojiSprite;

    [SerializeField]
    private NewNoteSystemManager newNoteSystemManager;
    
    public void AddReactionUserList(List<string> usersId, int reactionIndex)
    {
        emojiSprite.sprite = newNoteSystemManager.noteReactions[reactionIndex];
        for (int j = 0; j < usersId.Count; j++)
        {
            GameObject userRow = Instantiate(userPrefab, transform);
            TextMeshProUGUI text = userRow.GetComponentInChildren<TextMeshProUGUI>();
            text.text = usersId[j];
        }
    }

    public void RemoveReactionUserList()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.GetComponent<HorizontalLayoutGroup>());
            Destroy(child.gameObject);
        }
    }
}
