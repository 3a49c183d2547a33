/*
 * Serializable state of one note: position, flags, text and colours, shape, creator and parent id.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class NewNoteProperties
{
    public string id;
    public Vector3 position;
    public bool isPicked;
    public bool isVisible = true;
    public bool isAnonymous;
    public string text;
    public string textColor;
    public string color;
    public int shapeIndex;
    public string creatorName;
    public string creatorNameColor;
    public string parentId;
    public string reactionListWrapperJson;

    /// <summary>
    /// Newtonsoft.Json skips this object; reactions are serialized only through the
    /// reactionListWrapperJson string.
    /// </summary>
    [JsonIgnore]
    public ReactionWrapper reactionListWrapper = new ReactionWrapper();
}
