// Stand-in for the product's server: the HTTP API. Every path takes a form POST and answers
// {"success": bool, "message": string}; the message is often JSON text. Mails are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Api
    {
        readonly Store store;
        readonly Dictionary<string, Func<IFormCollection, (bool, string)>> routes;

        public Api(Store store)
        {
            this.store = store;
            routes = new Dictionary<string, Func<IFormCollection, (bool, string)>>
            {
                ["/verifToken.php"] = VerifToken,
                ["/verifPwd.php"] = VerifPwd,
                ["/verifValidationCode.php"] = VerifValidationCode,
                ["/api/v1/orb/getToken.php"] = GetToken,
                ["/refresh_my_token.php"] = Refresh,
                ["/init_oauth.php"] = f => Jeton(f) ? (true, "Open http://127.0.0.1/oauth/authorize?email=" + Uri.EscapeDataString(f["email"]) + " to sign in") : (false, "Problem connection"),
                ["/forgotPwd.php"] = ForgotPwd,
                ["/askNewValidationCode.php"] = AskNewValidationCode,
                ["/disconnect.php"] = Disconnect,
                ["/api/v1/entity/connectToEntity.php"] = ConnectToEntity,
                ["/api/v1/entity/members.php"] = f => InEntity(f, t => (true, new JArray(store.members.Select(m => new JObject
                {
                    ["idMember"] = m.idMember, ["lastname"] = m.lastname, ["firstname"] = m.firstname, ["idTeamLeader"] = null, ["libEntityRole"] = "Membre"
                })).ToString())),
                ["/api/v1/entity/brainstorms.php"] = f => InEntity(f, t => (true, new JArray(store.brainstorms
                    .Where(b => b.participants.TryGetValue(t.member.idMember, out Participant p) && p.invState != 3)
                    .Select(b => store.BrainstormJson(b, t.member))).ToString())),
                ["/api/v1/entity/brainstorms/brainstormById.php"] = f => OnBrainstorm(f, (t, b) => (true, new JArray(store.BrainstormJson(b, t.member)).ToString())),
                ["/api/v1/entity/brainstorms/create.php"] = Create,
                ["/api/v1/entity/brainstorms/update.php"] = f => AsOrganiser(f, (t, b) => Update(f, t, b)),
                ["/api/v1/entity/brainstorms/delete.php"] = f => AsOrganiser(f, (t, b) =>
                {
                    store.brainstorms.Remove(b);
                    return (true, ParticipantIds(b));
                }),
                ["/api/v1/entity/brainstorms/participants.php"] = f => OnBrainstorm(f, (t, b) => (true, store.ParticipantsJson(b).ToString())),
                ["/api/v1/entity/brainstorms/participants/updateInvState.php"] = f => OnBrainstorm(f, (t, b) =>
                {
                    b.participants[t.member.idMember].invState = int.Parse(f["idInvState"]);
                    return (true, "Invitation state updated");
                }),
                ["/api/v1/entity/brainstorms/comments/create.php"] = f => OnBrainstorm(f, (t, b) =>
                {
                    if (string.IsNullOrEmpty(f["comment"])) return (false, "Missing arguments");
                    string parent = f.ContainsKey("idParentComment") ? (string)f["idParentComment"] : null;
                    return (true, store.CommentJson(b, store.NewComment(b, t.member, f["comment"], parent)).ToString());
                }),
                ["/api/v1/entity/brainstorms/comments/update.php"] = f => OwnComment(f, (b, c) =>
                {
                    c.text = f["comment"];
                    return (true, store.CommentJson(b, c).ToString());
                }),
                ["/api/v1/entity/brainstorms/comments/delete.php"] = f => OwnComment(f, (b, c) =>
                {
                    var gone = b.comments.Where(x => x == c || x.parent == c.id.ToString()).ToList();
                    b.comments.RemoveAll(gone.Contains);
                    return (true, new JArray(gone.Select(x => new JObject { ["idComment"] = x.id })).ToString());
                }),
                ["/api/v1/entity/brainstorms/comments/reaction/update.php"] = React,
            };
        }

        public (bool, string) Handle(string path, IFormCollection form)
        {
            lock (store.gate)
            {
                return routes.TryGetValue(path, out var route) ? route(form) : (false, "Unknown request " + path);
            }
        }

        bool Jeton(IFormCollection f) => f["jeton"] == store.jeton;

        (bool, string) VerifToken(IFormCollection f)
        {
            if (store.Valid(f["accessToken"]) != null) return (true, "access token valid");
            return store.Known(f["accessToken"]) != null ? (true, "refresh token valid") : (false, "Problem access token");
        }

        (bool, string) VerifPwd(IFormCollection f)
        {
            Member m = store.MemberByEmail(f["email"]);
            if (!Jeton(f) || m == null || m.password != f["password"]) return (false, "Wrong e-mail or password");
            Mail(m, "your validation code is " + store.NewCode(m));
            return (true, "A validation code was sent to " + m.email);
        }

        (bool, string) VerifValidationCode(IFormCollection f)
        {
            Member m = store.MemberByEmail(f["email"]);
            if (!Jeton(f) || m == null || m.code == null || m.code != f["code"]) return (false, "Wrong validation code");
            m.code = null;
            store.sessions[f["session"]] = m;
            return (true, "Code valid");
        }

        (bool, string) GetToken(IFormCollection f)
        {
            if (!store.sessions.Remove(f["session"], out Member m)) return (false, "Waiting for validation");
            return (true, Store.TokenJson(store.NewToken(m, 0)).ToString());
        }

        (bool, string) Refresh(IFormCollection f)
        {
            // The refresh token stays the same, so two requests that expired together both refresh.
            Token old = store.tokens.FirstOrDefault(t => t.refresh == f["refreshToken"]);
            if (old == null) return (false, "Problem refresh token");
            Token fresh = store.NewToken(old.member, old.entity);
            fresh.refresh = old.refresh;
            return (true, Store.TokenJson(fresh).ToString());
        }

        (bool, string) ForgotPwd(IFormCollection f)
        {
            Member m = store.MemberByEmail(f["email"]);
            if (!Jeton(f) || m == null) return (false, "Unknown e-mail");
            Mail(m, "reset your password at http://127.0.0.1/reset?member=" + m.idMember);
            return (true, "A mail was sent to " + m.email);
        }

        (bool, string) AskNewValidationCode(IFormCollection f)
        {
            Member m = store.MemberByEmail(f["email"]);
            if (!Jeton(f) || m == null) return (false, "Unknown e-mail");
            Mail(m, "your new validation code is " + store.NewCode(m));
            return (true, "A new validation code was sent to " + m.email);
        }

        (bool, string) Disconnect(IFormCollection f)
        {
            Token t = store.Valid(f["accessToken"]);
            if (t == null) return (false, "Problem access token");
            store.tokens.RemoveAll(x => x.member == t.member);
            return (true, "Disconnected");
        }

        (bool, string) ConnectToEntity(IFormCollection f)
        {
            Token t = store.Valid(f["accessToken"]);
            if (t == null) return (false, "Problem access token");
            if (f["id_entity"] != store.entityId.ToString()) return (false, "No access to entity");
            store.tokens.Remove(t);
            return (true, Store.TokenJson(store.NewToken(t.member, store.entityId)).ToString());
        }

        (bool, string) InEntity(IFormCollection f, Func<Token, (bool, string)> then)
        {
            Token t = store.Valid(f["accessToken"]);
            if (t == null) return (false, "Problem access token");
            return t.entity == store.entityId ? then(t) : (false, "No access to entity");
        }

        (bool, string) OnBrainstorm(IFormCollection f, Func<Token, Brainstorm, (bool, string)> then) => InEntity(f, t =>
        {
            if (!int.TryParse(f["idBrainstorm"], out int id)) return (false, "Missing arguments");
            Brainstorm b = store.BrainstormById(id);
            return b != null && b.participants.ContainsKey(t.member.idMember) ? then(t, b) : (false, "No access to entity");
        });

        (bool, string) AsOrganiser(IFormCollection f, Func<Token, Brainstorm, (bool, string)> then)
            => OnBrainstorm(f, (t, b) => b.organiser == t.member ? then(t, b) : (false, "No access to entity"));

        (bool, string) OwnComment(IFormCollection f, Func<Brainstorm, Comment, (bool, string)> then) => InEntity(f, t =>
        {
            foreach (Brainstorm b in store.brainstorms)
            {
                Comment c = b.comments.FirstOrDefault(x => x.id.ToString() == f["idComment"]);
                if (c != null) return c.member == t.member ? then(b, c) : (false, "No access to entity");
            }
            return (false, "Missing arguments");
        });

        (bool, string) Create(IFormCollection f) => InEntity(f, t =>
        {
            if (string.IsNullOrEmpty(f["name"]) || string.IsNullOrEmpty(f["brainstormDate"])) return (false, "Missing arguments");
            Brainstorm b = store.NewBrainstorm(t.member);
            b.name = f["name"];
            b.date = f["brainstormDate"];
            b.background = int.Parse(f["idBrainstormBackground"]);
            b.imageID = ((string)f["imageID"]).Trim();
            SetParticipants(b, f["participant"], 1);
            return (true, store.BrainstormJson(b, t.member).ToString());
        });

        /// <summary>Changes the fields sent; answers with the participants' ids (before removals).</summary>
        (bool, string) Update(IFormCollection f, Token t, Brainstorm b)
        {
            string before = ParticipantIds(b);
            if (f.ContainsKey("name")) b.name = f["name"];
            if (f.ContainsKey("brainstormDate")) b.date = f["brainstormDate"];
            if (f.ContainsKey("idBrainstormBackground")) b.background = int.Parse(f["idBrainstormBackground"]);
            if (f.ContainsKey("imageID")) b.imageID = f["imageID"];
            SetParticipants(b, f["participantAdded"], 1);
            SetParticipants(b, f["participantUpdated"], 0);
            foreach (JToken removed in JArray.Parse(string.IsNullOrEmpty(f["participantRemoved"]) ? "[]" : (string)f["participantRemoved"]))
                b.participants.Remove((int)removed["idMb"]);
            return (true, before);
        }

        /// <summary>Adds or changes [{"idMb","idBrRl"}] rows; a new row starts invited (invState 1).</summary>
        static void SetParticipants(Brainstorm b, string json, int invState)
        {
            foreach (JToken row in JArray.Parse(string.IsNullOrEmpty(json) ? "[]" : json))
            {
                int id = (int)row["idMb"];
                if (b.participants.TryGetValue(id, out Participant p)) p.role = (int)row["idBrRl"];
                else b.participants[id] = new Participant { role = (int)row["idBrRl"], invState = invState };
            }
        }

        static string ParticipantIds(Brainstorm b) => new JArray(b.participants.Keys).ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>Adds the member's reaction to a comment, or takes it back when it is there.</summary>
        (bool, string) React(IFormCollection f) => InEntity(f, t =>
        {
            if (!int.TryParse(f["idReact"], out int react) || react < 1) return (false, "Missing arguments");
            foreach (Brainstorm b in store.brainstorms)
            {
                Comment c = b.comments.FirstOrDefault(x => x.id.ToString() == f["idComment"]);
                if (c == null) continue;
                var mine = (react, t.member.idMember);
                bool added = !c.reactions.Remove(mine);
                if (added) c.reactions.Add(mine);
                var data = new JObject { ["idReact"] = react, ["idComment"] = c.id, ["added"] = added };
                return (true, new JObject { ["data"] = data.ToString() }.ToString());
            }
            return (false, "Missing arguments");
        });

        static void Mail(Member m, string text) => Console.WriteLine("[mail to " + m.email + "] " + text);
    }
}
