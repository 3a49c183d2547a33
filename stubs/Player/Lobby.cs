// Stand-in for the engine's player: the brainstorm lobby scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static void Lobby()
        {
            Transform canvas = Canvas();
            var client = Ui.Go("Client").AddComponent<WS_Lobby>();
            var lobby = Ui.Add<LobbyManager>("Lobby", canvas);
            client.lobbyManager = lobby;
            lobby.wsClient = client;
            lobby.brainstormRoles = Enumerable.Range(1, 3).Select(Role).ToList();

            var panel = Ui.Add<CreateBrainstormPanel>("CreatePanel", canvas, false);
            panel.memberSelectorManager = Ui.Add<MemberSelectorManager>("Members", panel.transform);
            Ui.Wire(lobby, "createBrainstormPanel", panel);

            Ui.Button("Back", canvas, "Back to the dashboard", lobby.LeaveLobby);
        }

        /// <summary>The board actions allowed to a role: 1 organiser, 2 animator, 3 participant.</summary>
        static BrainstormActions Role(int role)
        {
            var actions = ScriptableObject.CreateInstance<BrainstormActions>();
            actions.name = "Role " + role;
            actions.vote = actions.createSection = actions.selections = role < 3;
            actions.modification = actions.delete = actions.move = actions.sectionInteraction = true;
            return actions;
        }
    }
}
