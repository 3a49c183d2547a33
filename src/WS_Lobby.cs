/*
 * Turns the lobby's server messages into actions. Each message is UTF-8 JSON holding an action
 * name and a properties string, and the switch sends it on by action. Comment messages go to
 * brainstormCommentsManager and brainstorm widget messages go to lobbyManager. Reaction rows are
 * first regrouped per emoji. A join answer either logs a refusal, or stores the room and role on
 * gameManager and loads the board scene. lobbyManager, gameManager and plateforme are inherited
 * from WS_Client, and Start only runs the base Start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The lobby scene's client: hands the comment replies and the others' comment, reaction and
/// brainstorm messages on, and opens the board when the server lets this member join.
/// </summary>
public class WS_Lobby : WS_Client
{
    public BrainstormCommentsManager brainstormCommentsManager;

    protected override void Start()
    {
        base.Start();
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        // A zero-length message is dropped before any parsing.
        if (bytes.Length == 0)
        {
            return;
        }
        // properties is itself JSON text: each case below either parses it into the type its
        // handler needs or hands the raw string on.
        DataEmit dataReceive = JsonUtility.FromJson<DataEmit>(Encoding.UTF8.GetString(bytes));
        Debug.Log("Receive message : " + dataReceive.action);
        switch (dataReceive.action)
        {
            case "get brainstorm comment":
                brainstormCommentsManager.CommentsReceived(dataReceive.properties);
                break;
            case "new brainstorm comment":
                brainstormCommentsManager.CheckNewCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(dataReceive.properties));
                break;
            case "update brainstorm comment":
                brainstormCommentsManager.CheckUpdateCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(dataReceive.properties));
                break;
            case "delete brainstorm comment":
                brainstormCommentsManager.CheckCommentToDelete(dataReceive.properties);
                break;
            case "new comment reaction":
                ReceiveCommentReaction(JObject.Parse(dataReceive.properties));
                break;
            case "create brainstorm":
                lobbyManager.CreateBrainstormWidget(JObject.Parse(dataReceive.properties));
                break;
            case "update brainstorm":
                lobbyManager.UpdateBrainstormWidget(JObject.Parse(dataReceive.properties));
                break;
            case "delete brainstorm":
                lobbyManager.DeleteBrainstormWidget(JObject.Parse(dataReceive.properties));
                break;
            case "try join brainstorm":
                JoinAnswer(JObject.Parse(dataReceive.properties));
                break;
            // ServerReady needs no handling here, but it is listed so it does not fall to the
            // default branch and get logged as unrecognized.
            case "ServerReady":
                break;
            default:
                // An unknown action is only logged; no handler runs and nothing is thrown.
                UserLogManager.Instance.AddLog("Action not recognized : " + dataReceive.action);
                break;
        }
    }

    /// <summary>
    /// The reaction rows (one per user and emoji, id_react 1-based) become one entry per emoji.
    /// </summary>
    private void ReceiveCommentReaction(JObject properties)
    {
        BrainstormCommentProperties comment = new BrainstormCommentProperties
        {
            idComment = properties["idComment"]?.ToString(),
            brainstormCode = properties["brainstormCode"]?.ToString()
        };
        ReactionWrapper wrapper = new ReactionWrapper();
        // A message without a reaction array still reaches the comment manager, with an empty
        // wrapper.
        foreach (JToken row in properties["reaction"] ?? new JArray())
        {
            // id_react counts from 1, so id_react 3 becomes reactionIndex 2; a row without
            // id_react makes the cast throw.
            int index = (int)row["id_react"] - 1;
            string user = row["id_mb"]?.ToString();
            // Rows are grouped by index and each user is kept once per emoji: rows (a,1), (b,1),
            // (a,1), (c,2) give index 0 with users a and b, and index 1 with user c.
            ReactionProperties reaction = wrapper.reactionList.FirstOrDefault(r => r.reactionIndex == index);
            if (reaction == null)
            {
                wrapper.reactionList.Add(new ReactionProperties { reactionIndex = index, usersId = new List<string> { user } });
            }
            else if (!reaction.usersId.Contains(user))
            {
                reaction.usersId.Add(user);
            }
        }
        brainstormCommentsManager.CheckNewReactionReceived(comment, wrapper);
    }

    /// <summary>
    /// An accepted join carries the brainstorm's properties: the board opens for that room, with
    /// the actions of this member's role (role ids start at 1).
    /// </summary>
    private void JoinAnswer(JObject answer)
    {
        // A refused join carries no brainstormProperties; its message is logged and the lobby
        // scene stays as it is.
        if (answer["brainstormProperties"] == null)
        {
            Debug.LogWarning("Join refused: " + answer["message"]);
            return;
        }
        // The brainstormProperties token is turned back into JSON text because JsonUtility reads
        // only strings.
        BrainstormProperties room = JsonUtility.FromJson<BrainstormProperties>(answer["brainstormProperties"].ToString());
        gameManager.room = room;
        // idBrainstormRole 1 picks brainstormRoles[0], so a role id of 0 or one past the end of
        // brainstormRoles throws before the scene loads.
        gameManager.userRole = lobbyManager.brainstormRoles[room.idBrainstormRole - 1];
        // room and userRole are set on gameManager before the load; plateforme equal to "Mobile"
        // opens the mobile board scene, and any other value opens the standard one.
        SceneManager.LoadScene(plateforme == "Mobile" ? "Brainstorm-View - Mobile" : "Brainstorm-View");
    }
}
