// Stand-in for the product's server: what it keeps, in memory (members from seed.json, tokens,
// brainstorms with their participants, comments and reactions, and each room's board).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Member
    {
        public int idMember;
        public string email, password, firstname, lastname;
        public string code;
        public string Name => firstname + " " + lastname;
    }

    public class Token
    {
        public string access, refresh;
        public Member member;
        public int entity;
        public DateTime expires;
    }

    public class Participant
    {
        public int role;
        public int invState;
    }

    public class Brainstorm
    {
        public int id;
        public string code, name, date, imageID;
        public int status = 1, background = 1;
        public Member organiser;
        public readonly Dictionary<int, Participant> participants = new Dictionary<int, Participant>();
        public readonly List<Comment> comments = new List<Comment>();
        /// <summary>The board: each note's properties as last sent, in creation order.</summary>
        public readonly List<JObject> notes = new List<JObject>();
        public JObject Note(string id) => notes.FirstOrDefault(n => (string)n["id"] == id);
        public readonly List<JObject> sections = new List<JObject>();
        /// <summary>The room's vote, from "openRoomVote" until it is cancelled.</summary>
        public JObject vote;
        /// <summary>The result panels left on the board, each with its votes.</summary>
        public readonly List<JObject> viewers = new List<JObject>();
        public int nextViewer = 1;
    }

    public class Comment
    {
        public int id;
        public Member member;
        public string text, date, parent;
        public readonly List<(int react, int member)> reactions = new List<(int, int)>();
    }

    public class Store
    {
        public readonly object gate = new object();
        public readonly string jeton;
        public readonly int entityId;
        public readonly List<Member> members;
        public readonly List<string> photos;
        public readonly List<Token> tokens = new List<Token>();
        public readonly Dictionary<string, Member> sessions = new Dictionary<string, Member>();
        public readonly List<Brainstorm> brainstorms = new List<Brainstorm>();
        public readonly TimeSpan tokenLife;
        readonly Random random = new Random();
        int nextBrainstorm = 1, nextComment = 1;

        public Store(string seedFile, TimeSpan tokenLife)
        {
            JObject seed = JObject.Parse(File.ReadAllText(seedFile));
            jeton = (string)seed["jeton"];
            entityId = (int)seed["entity"]["idEntity"];
            members = seed["members"].ToObject<List<Member>>();
            photos = seed["photos"].ToObject<List<string>>();
            this.tokenLife = tokenLife;
        }

        public Member MemberByEmail(string email) => members.FirstOrDefault(m => m.email == email);
        public Member MemberById(int id) => members.FirstOrDefault(m => m.idMember == id);

        public string NewCode(Member member)
        {
            member.code = random.Next(100000, 1000000).ToString();
            return member.code;
        }

        public Token NewToken(Member member, int entity)
        {
            var token = new Token
            {
                access = Guid.NewGuid().ToString("N"),
                refresh = Guid.NewGuid().ToString("N"),
                member = member,
                entity = entity,
                expires = DateTime.UtcNow + tokenLife
            };
            tokens.Add(token);
            return token;
        }

        /// <summary>A token known to the server, valid or expired.</summary>
        public Token Known(string access) => tokens.FirstOrDefault(t => t.access == access);
        public Token Valid(string access) => tokens.FirstOrDefault(t => t.access == access && t.expires > DateTime.UtcNow);

        public static JObject TokenJson(Token t) => new JObject { ["access_token"] = t.access, ["refresh_token"] = t.refresh };

        public Brainstorm NewBrainstorm(Member organiser)
        {
            var b = new Brainstorm { id = nextBrainstorm++, organiser = organiser, code = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant() };
            b.participants[organiser.idMember] = new Participant { role = 1, invState = 2 };
            brainstorms.Add(b);
            return b;
        }

        public Brainstorm BrainstormById(int id) => brainstorms.FirstOrDefault(b => b.id == id);
        public Brainstorm BrainstormByCode(string code) => brainstorms.FirstOrDefault(b => b.code == code);

        public Comment NewComment(Brainstorm b, Member member, string text, string parent)
        {
            var c = new Comment { id = nextComment++, member = member, text = text, parent = parent, date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
            b.comments.Add(c);
            return c;
        }

        static readonly string[] roleNames = { "", "Organisateur", "Animateur", "Participant" };
        static readonly string[] invStateNames = { "", "Invité", "Accepté", "Refusé" };
        static readonly string[] statusNames = { "", "En attente", "En cours", "En pause", "Annulé" };
        static readonly string[] backgroundNames = { "", "Blanc", "Quadrillé", "Pointillé" };

        /// <summary>A brainstorm as the given member sees it (their role and invitation state).</summary>
        public JObject BrainstormJson(Brainstorm b, Member viewer)
        {
            Participant p = b.participants.TryGetValue(viewer.idMember, out Participant found) ? found : new Participant { role = 3, invState = 1 };
            return new JObject
            {
                ["idBrainstorm"] = b.id,
                ["code"] = b.code,
                ["name"] = b.name,
                ["imageID"] = b.imageID,
                ["brainstormDate"] = b.date,
                ["idBrainstormStatus"] = b.status,
                ["libBrainstormStatus"] = statusNames[b.status],
                ["idBrainstormRole"] = p.role,
                ["libBrainstormRole"] = roleNames[p.role],
                ["idBrainstormBackground"] = b.background,
                ["libBrainstormBackground"] = backgroundNames[Math.Clamp(b.background, 0, backgroundNames.Length - 1)],
                ["organisatorName"] = b.organiser.Name,
                ["nbrParticipants"] = b.participants.Count.ToString(),
                ["idInvState"] = p.invState,
                ["libInvState"] = invStateNames[p.invState]
            };
        }

        public JArray ParticipantsJson(Brainstorm b) => new JArray(b.participants.Select(p =>
        {
            Member m = MemberById(p.Key);
            return new JObject
            {
                ["idMember"] = m.idMember,
                ["lastname"] = m.lastname,
                ["firstname"] = m.firstname,
                ["idInvitationState"] = p.Value.invState,
                ["libInvitationState"] = invStateNames[p.Value.invState],
                ["idBrainstormRole"] = p.Value.role,
                ["libBrainstormRole"] = roleNames[p.Value.role]
            };
        }));

        public JObject CommentJson(Brainstorm b, Comment c) => new JObject
        {
            ["idMember"] = c.member.idMember.ToString(),
            ["idComment"] = c.id.ToString(),
            ["lastname"] = c.member.lastname,
            ["firstname"] = c.member.firstname,
            ["brainstormCode"] = b.code,
            ["comment"] = c.text,
            ["dateComment"] = c.date,
            ["answerComment"] = !string.IsNullOrEmpty(c.parent),
            ["idParentComment"] = c.parent ?? "",
            ["reaction"] = new JArray(c.reactions.Select(r => new JObject { ["id_react"] = r.react, ["id_mb"] = r.member.ToString() }))
        };
    }
}
