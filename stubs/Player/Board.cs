// Stand-in for the engine's player: the board scene (Brainstorm-View).
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void Board()
        {
            Canvas();
            Ui.Go("Client").AddComponent<WS_ViewBrainstorm>();
        }
    }
}
