// Stand-in for the product's server: the WebSocket. A connection belongs to the member whose
// access token it brings; it gets "ServerReady", then "new id". Lobby messages go to the entity's
// other members, board messages to the others in the room joined with "brainstorm joined".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Client
    {
        public WebSocket socket;
        public Member member;
        public string name;
        public Brainstorm room;
        public readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
    }

    public class Sockets
    {
        readonly Store store;
        readonly List<Client> clients = new List<Client>();

        public Sockets(Store store) { this.store = store; }

        public async Task Run(WebSocket socket, string accessToken)
        {
            var client = new Client { socket = socket };
            lock (store.gate)
            {
                client.member = store.Known(accessToken)?.member;
                client.name = client.member?.Name;
                clients.Add(client);
            }
            await Send(client, "ServerReady", "");
            if (client.member != null) await Send(client, "new id", client.member.idMember.ToString());
            try
            {
                var buffer = new byte[1 << 16];
                var message = new MemoryStream();
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    JObject data = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                    List<(Client, string, string)> outgoing;
                    lock (store.gate) outgoing = Receive(client, data);
                    foreach (var (to, action, properties) in outgoing) await Send(to, action, properties);
                    if ((string)data["action"] == "disconnect") break;
                }
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
            finally
            {
                lock (store.gate) clients.Remove(client);
            }
        }

        static async Task Send(Client to, string action, string properties)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["action"] = action, ["properties"] = properties }.ToString(Newtonsoft.Json.Formatting.None));
            await to.sending.WaitAsync();
            try
            {
                if (to.socket.State == WebSocketState.Open)
                    await to.socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException) { }
            finally { to.sending.Release(); }
        }

        IEnumerable<Client> Others(Client from, Func<Client, bool> to) => clients.Where(c => c != from && c.member != null && to(c));

        IEnumerable<Client> Participants(Client from, Brainstorm b)
            => Others(from, c => b != null && b.participants.ContainsKey(c.member.idMember));

        /// <summary>The members in the room's vote: each of them has a row for every one of the others.</summary>
        IEnumerable<Client> Voters(Brainstorm room)
            => clients.Where(c => c.room == room && c.member != null && room.vote["participants"].Any(p => (int)p["id"] == c.member.idMember));

        /// <summary>The vote is over: each member in it loses the rows of all of them.</summary>
        IEnumerable<(Client, string, string)> Unlisted(Brainstorm room)
            => Voters(room).ToList().SelectMany(c => room.vote["participants"].Select(p => (c, "removeVoteParticipant", p.ToString())));

        /// <summary>Moves the votes into the results, a group for each subject in the order they were voted on.</summary>
        static void FileVotes(JObject vote)
        {
            foreach (var subject in vote["votes"].GroupBy(v => (int)v["subject"]["id"]).OrderBy(g => (int)g.First()["phase"]["votePhase"]))
                ((JArray)vote["results"]).Add(new JArray(subject));
            vote["votes"] = new JArray();
        }

        /// <summary>
        /// The votes are in. All at once, each subject's votes are a result of their own, and the last
        /// subject's, the one each panel shows when its voting ends, are the result on show.
        /// </summary>
        static void ShowResult(JObject vote)
        {
            vote["stateVote"] = "result";
            if ((string)vote["voteType"] != "ALL" || !vote["votes"].Any()) return;
            FileVotes(vote);
            JToken last = vote["results"].Last;
            last.Remove();
            vote["votes"] = last;
            vote["phase"] = last[0]["phase"].DeepClone();
        }

        /// <summary>What a message sends on: (to whom, action, properties).</summary>
        List<(Client, string, string)> Receive(Client from, JObject data)
        {
            string action = (string)data["action"];
            string properties = (string)data["properties"] ?? "";
            var outgoing = new List<(Client, string, string)>();
            void ToAll(IEnumerable<Client> to, string a, string p) => outgoing.AddRange(to.Select(c => (c, a, p)));
            JObject props = properties.TrimStart().StartsWith("{") ? JObject.Parse(properties) : new JObject();
            // A dictionary written by the engine's JsonUtility comes as parallel key and value lists.
            if (props["keys"] is JArray keys && props["values"] is JArray values)
                props = new JObject(keys.Zip(values, (k, v) => new JProperty(((string)k).Trim(), v)));
            switch (action)
            {
                case "disconnect":
                case "leave entity":
                    break;
                case "user name":
                    from.name = properties;
                    break;
                case "get brainstorm comment":
                {
                    Brainstorm b = store.BrainstormByCode((string)props["code"]);
                    if (b != null && from.member != null && b.participants.ContainsKey(from.member.idMember))
                        outgoing.Add((from, action, new JArray(b.comments.Select(c => store.CommentJson(b, c))).ToString()));
                    break;
                }
                case "new brainstorm comment":
                case "update brainstorm comment":
                case "delete brainstorm comment":
                case "new comment reaction":
                    ToAll(Participants(from, store.BrainstormByCode((string)props["brainstormCode"])), action, properties);
                    break;
                case "create brainstorm":
                {
                    Brainstorm b = store.BrainstormById((int)props["idBrainstorm"]);
                    foreach (Client c in Participants(from, b)) outgoing.Add((c, action, store.BrainstormJson(b, c.member).ToString()));
                    break;
                }
                case "update brainstorm":
                {
                    Brainstorm b = store.BrainstormById((int)props["idBrainstorm"]);
                    ToAll(Participants(from, b), action, properties);
                    var before = JArray.Parse((string)props["participant"] ?? "[]").Select(id => (int)id);
                    var gone = new JObject { ["idBrainstorm"] = props["idBrainstorm"] }.ToString();
                    ToAll(Others(from, c => before.Contains(c.member.idMember) && b != null && !b.participants.ContainsKey(c.member.idMember)), "delete brainstorm", gone);
                    break;
                }
                case "delete brainstorm":
                {
                    var ids = JArray.Parse((string)props["participant"] ?? "[]").Select(id => (int)id).ToList();
                    ToAll(Others(from, c => ids.Contains(c.member.idMember)), action, properties);
                    break;
                }
                case "try join brainstorm":
                {
                    var wanted = JObject.Parse((string)props["brainstormProperties"]);
                    Brainstorm b = store.BrainstormById((int)wanted["idBrainstorm"]);
                    bool allowed = b != null && from.member != null && b.participants.TryGetValue(from.member.idMember, out Participant p) && (p.role == 1 || p.invState == 2);
                    var answer = allowed
                        ? new JObject { ["brainstormProperties"] = store.BrainstormJson(b, from.member).ToString() }
                        : new JObject { ["message"] = "You can not join this brainstorm" };
                    outgoing.Add((from, action, answer.ToString()));
                    break;
                }
                case "brainstorm joined":
                {
                    Brainstorm b = store.BrainstormByCode((string)props["code"]);
                    if (b == null || from.member == null || !b.participants.ContainsKey(from.member.idMember)) break;
                    from.room = b;
                    if (b.organiser == from.member) outgoing.Add((from, "BeAdministrator", ""));
                    foreach (JObject section in b.sections) outgoing.Add((from, "new section", section.ToString()));
                    foreach (JObject note in b.notes) outgoing.Add((from, "new note", note.ToString()));
                    foreach (JObject viewer in b.viewers) outgoing.Add((from, "getVoteViewers", viewer.ToString()));
                    break;
                }
                case "new section":
                case "update section":
                case "section pickState update":
                case "destroy section":
                {
                    if (from.room == null) break;
                    JObject section = from.room.sections.FirstOrDefault(x => (string)x["id"] == (string)props["id"]);
                    if (action == "new section") from.room.sections.Add(props);
                    else if (action == "destroy section") from.room.sections.Remove(section);
                    else if (section != null) foreach (JProperty field in props.Properties()) section[field.Name] = field.Value;
                    ToAll(Others(from, c => c.room == from.room), action, properties);
                    break;
                }
                case "new note":
                case "show note":
                    if (from.room == null) break;
                    from.room.notes.RemoveAll(n => (string)n["id"] == (string)props["id"]);
                    from.room.notes.Add(props);
                    ToAll(Others(from, c => c.room == from.room), action, properties);
                    break;
                case "update note":
                case "release note":
                case "hide note":
                case "new reaction":
                {
                    JObject note = from.room?.Note((string)props["id"]);
                    if (note == null) break;
                    foreach (JProperty field in props.Properties())
                        note[field.Name] = field.Name == "reactionListWrapper" ? JObject.Parse((string)field.Value) : field.Value;
                    ToAll(Others(from, c => c.room == from.room), action, properties);
                    break;
                }
                case "anonymous note":
                    if (from.room != null) ToAll(Others(from, c => c.room == from.room && c.member == from.room.organiser), action, properties);
                    break;
                case "openRoomVote":
                    if (from.room == null) break;
                    from.room.vote = new JObject
                    {
                        ["phase"] = new JObject { ["votePhase"] = 0, ["remakeVotePhase"] = 0 }, ["participants"] = new JArray(),
                        ["voteType"] = props["voteType"], ["modelType"] = props["modelType"], ["subjects"] = props["subjects"],
                        ["stateVote"] = "waitingRoom", ["votes"] = new JArray(), ["results"] = new JArray(),
                        ["timerMax"] = props["timerMax"], ["timerAct"] = props["timerMax"], ["idVoteViewer"] = props["idVoteViewer"], ["title"] = props["title"]
                    };
                    ToAll(Others(from, c => c.room == from.room), "roomVoteData", from.room.vote.ToString());
                    break;
                case "addVoteParticipant":
                {
                    var people = (JArray)from.room?.vote?["participants"];
                    if (people == null) break;
                    outgoing.Add((from, "waitingRoom", ""));
                    ToAll(Voters(from.room).Where(c => c != from), action, properties);
                    people.Add(props);
                    foreach (JToken p in people) outgoing.Add((from, action, p.ToString()));
                    break;
                }
                case "removeVoteParticipant":
                {
                    var people = (JArray)from.room?.vote?["participants"];
                    if (people == null) break;
                    ToAll(Voters(from.room), action, properties);
                    people.Where(p => (int)p["id"] == (int)props["id"]).ToList().ForEach(p => p.Remove());
                    // The one who left has no rows left: its waiting room is empty.
                    foreach (JToken p in people) outgoing.Add((from, action, p.ToString()));
                    outgoing.Add((from, "closeWaitingRoom", ""));
                    // The room is still open to the one who left: the notice comes back.
                    if ((string)from.room.vote["stateVote"] == "waitingRoom") outgoing.Add((from, "roomVoteData", from.room.vote.ToString()));
                    break;
                }
                case "changeVoteState":
                {
                    JObject vote = from.room?.vote;
                    string state = (string)props["stateVote"];
                    if (vote == null) break;
                    if (state != "voting") FileVotes(vote);
                    if (state == "remake") vote["phase"]["remakeVotePhase"] = (int)vote["phase"]["remakeVotePhase"] + 1;
                    if (state == "next") vote["phase"] = new JObject { ["votePhase"] = (int)vote["phase"]["votePhase"] + 1, ["remakeVotePhase"] = 0 };
                    vote["votes"] = new JArray();
                    vote["stateVote"] = state;
                    vote["timerAct"] = vote["timerMax"];
                    ToAll(clients.Where(c => c.room == from.room), "roomVoteData", vote.ToString());
                    break;
                }
                case "newVote":
                {
                    JObject vote = from.room?.vote;
                    if (vote == null) break;
                    var votes = (JArray)vote["votes"];
                    votes.Add(props);
                    ToAll(clients.Where(c => c.room == from.room), "stillVoting", votes.Count.ToString());
                    // All at once: every participant votes on every subject before the results.
                    int perParticipant = (string)vote["voteType"] == "ALL" ? ((JArray)vote["subjects"]).Count : 1;
                    if (votes.Count < ((JArray)vote["participants"]).Count * perParticipant) break;
                    ShowResult(vote);
                    ToAll(clients.Where(c => c.room == from.room), "roomVoteData", vote.ToString());
                    break;
                }
                case "newTimeElapsed":
                {
                    JObject vote = from.room?.vote;
                    if (vote == null || (string)vote["stateVote"] == "result" || (string)vote["stateVote"] == "end") break;
                    vote["timerAct"] = props["time"];
                    if ((int)props["time"] > 0) break;
                    ShowResult(vote);
                    ToAll(clients.Where(c => c.room == from.room), "roomVoteData", vote.ToString());
                    break;
                }
                case "askComment":
                    ToAll(Others(from, c => c.room == from.room && c.member.idMember == (int)props["idUser"]), action, properties);
                    break;
                case "sendComment":
                {
                    JObject vote = from.room?.vote;
                    if (vote == null) break;
                    foreach (JToken v in vote["votes"].Concat(vote["results"].SelectMany(r => r)))
                        if ((int)v["idUser"] == (int)props["idUser"] && (int)v["subject"]["id"] == (int)props["idSubject"]
                            && (int)v["phase"]["remakeVotePhase"] == (int)props["remakePhase"]) v["comment"] = props["comment"];
                    ToAll(clients.Where(c => c.room == from.room), action, properties);
                    break;
                }
                case "closeVote":
                {
                    JObject vote = from.room?.vote;
                    if (vote == null) break;
                    FileVotes(vote);
                    var results = (JArray)vote["results"];
                    JObject viewer = from.room.viewers.FirstOrDefault(v => (int)v["id"] == (int)vote["idVoteViewer"]);
                    if (viewer == null)
                    {
                        viewer = new JObject { ["id"] = from.room.nextViewer++, ["subjects"] = vote["subjects"], ["position"] = new JObject { ["x"] = props["x"], ["y"] = props["y"] }, ["title"] = vote["title"], ["votes"] = new JArray() };
                        from.room.viewers.Add(viewer);
                    }
                    var shown = new JObject { ["id"] = from.room.nextViewer++, ["modelTypeSelected"] = vote["modelType"], ["participants"] = vote["participants"], ["results"] = results };
                    ((JArray)viewer["votes"]).Add(shown);
                    var emit = new JObject
                    {
                        ["idVoteViewerManager"] = viewer["id"], ["position"] = viewer["position"], ["subjects"] = viewer["subjects"], ["title"] = viewer["title"],
                        ["idVoteViewer"] = shown["id"], ["results"] = results, ["participants"] = vote["participants"], ["modelTypeSelected"] = vote["modelType"]
                    };
                    vote["stateVote"] = "close";
                    var unlisted = Unlisted(from.room).ToList();
                    // A closed vote has nobody in it any more: only the vote tool changes.
                    vote["participants"] = new JArray();
                    foreach (Client c in clients.Where(c => c.room == from.room))
                    {
                        outgoing.Add((c, "newVoteViewer", emit.ToString()));
                        outgoing.Add((c, "closeWaitingRoom", ""));
                        outgoing.Add((c, "roomVoteData", vote.ToString()));
                    }
                    outgoing.AddRange(unlisted);
                    from.room.vote = null;
                    break;
                }
                case "moveVoteViewer":
                {
                    JObject viewer = from.room?.viewers.FirstOrDefault(v => (int)v["id"] == (int)props["id"]);
                    if (viewer == null) break;
                    viewer["position"] = props["position"];
                    ToAll(Others(from, c => c.room == from.room), action, properties);
                    break;
                }
                case "removeVoteViewer":
                    if (from.room == null) break;
                    from.room.viewers.RemoveAll(v => (int)v["id"] == (int)props["id"]);
                    ToAll(clients.Where(c => c.room == from.room), action, properties);
                    break;
                case "cancelVote":
                    if (from.room?.vote == null) break;
                    outgoing.AddRange(Unlisted(from.room));
                    from.room.vote["stateVote"] = "close";
                    from.room.vote["participants"] = new JArray();
                    ToAll(clients.Where(c => c.room == from.room), "roomVoteData", from.room.vote.ToString());
                    ToAll(clients.Where(c => c.room == from.room), "closeWaitingRoom", "");
                    from.room.vote = null;
                    break;
                case "get full json":
                    if (from.room != null && from.room.organiser == from.member)
                        outgoing.Add((from, "full json", new JArray(from.room.notes).ToString()));
                    break;
            }
            return outgoing;
        }
    }
}
