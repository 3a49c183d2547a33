// Stand-in for the engine's player: the scenes in build order, each built with the objects that
// its scripts look up, reference or show.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.scenes.Clear();
            // The project's script execution order: the member list clears its sample rows first.
            EngineLoop.executionOrder[typeof(MemberSelectorManager)] = -10;
            SceneManager.scenes.Add(("ConnexionClientToServer", Connection));
            SceneManager.scenes.Add(("Login", Login));
            SceneManager.scenes.Add(("Dashboard", Dashboard));
            SceneManager.scenes.Add(("BrainstormLobby", Lobby));
            SceneManager.scenes.Add(("Brainstorm-View", Board));
            SceneManager.scenes.Add(("Login - Mobile", Login));
            SceneManager.scenes.Add(("Dashboard - Mobile", Dashboard));
            SceneManager.scenes.Add(("BrainstormLobby - Mobile", Lobby));
            SceneManager.scenes.Add(("Brainstorm-View - Mobile", Board));
        }

        static Transform Canvas()
        {
            var canvas = Ui.Add<Canvas>("Canvas", null);
            return canvas.transform;
        }

        /// <summary>Scene 0: the start (GameManager) and the client that waits for the server.</summary>
        static void Connection()
        {
            var gameManager = Ui.Go("GameManager").AddComponent<GameManager>();
            gameManager.keyboardManager = gameManager.gameObject.AddComponent<KeyboardManager>();
            Ui.Wire(gameManager.keyboardManager, "gameManager", gameManager);
            gameManager.cursorManager = gameManager.gameObject.AddComponent<CursorManager>();
            Notifications(gameManager);
            Keyboard(gameManager);
            Ui.Go("Client").AddComponent<WS_Connection>();
            Ui.Text("Status", Canvas(), "Connecting to the server...");
        }

        /// <summary>The on-screen keyboard (shown on a portrait screen) and the emoji data, kept with the GameManager.</summary>
        static void Keyboard(GameManager gameManager)
        {
            var emojiData = new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "emoji.json")));
            gameManager.emojiDetector = gameManager.gameObject.AddComponent<EmojiDetector>();
            gameManager.emojiDetector.emojiData = emojiData;
            KeyboardManager keyboard = gameManager.keyboardManager;
            keyboard.keyboardPanel = Ui.Go("Keyboard", gameManager.transform, false);
            Transform keys = Ui.Go("Keys", keyboard.keyboardPanel.transform).transform;
            foreach (string letter in "abcdefghijklmnopqrstuvwxyz".Select(c => c.ToString()).Append(" ").Append("!"))
            {
                Button key = Ui.Button(letter == " " ? "Space" : letter, keys, letter);
                var controller = key.gameObject.AddComponent<KeyboardButtonController>();
                controller.containerText = key.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
                key.onClick.AddPersistentListener(controller.TypeKey);
            }
            Ui.Button("Delete", keyboard.keyboardPanel.transform, "<-", keyboard.DeleteLetter);
            Ui.Button("Submit", keyboard.keyboardPanel.transform, "OK", keyboard.SubmitWord);
            Ui.Button("Close", keyboard.keyboardPanel.transform, "X", keyboard.CloseKeyboard);

            var loader = Ui.Add<EmojiKeyboardLoader>("Emojis", keyboard.keyboardPanel.transform);
            loader.jsonData = emojiData;
            loader.containerListMobile = Enumerable.Range(0, 9).Select(i => Ui.Go("Category" + i, loader.transform).transform).ToList();
            loader.containerListDesktop = loader.containerListMobile;
            GameObject emoji = Ui.Go("Emoji", Ui.Go("Prefabs", keyboard.keyboardPanel.transform, false).transform);
            var emojiText = emoji.AddComponent<TMPro.TextMeshProUGUI>();
            var emojiKey = emoji.AddComponent<KeyboardButtonController>();
            emojiKey.containerText = emojiText;
            emoji.AddComponent<Button>().onClick.AddPersistentListener(emojiKey.TypeKey);
            loader.buttonPrefab = emoji;
            // The emoji keys load once, the first time they are shown.
            bool loaded = false;
            Ui.Button("ShowEmojis", keyboard.keyboardPanel.transform, ":)", () =>
            {
                if (!loaded) loader.LoadEmoji();
                loaded = true;
            });
        }

        static void Login()
        {
            var login = Ui.Add<LoginManager>("Login", Canvas());
            Transform t = login.transform;
            login.emailInput = Ui.Input("Email", t, "E-mail");
            login.passwordInput = Ui.Input("Password", t, "Password");
            Ui.Button("SendPassword", t, "Log in", login.SendPassword);
            Ui.Button("OAuth", t, "Log in with OAuth", login.OAuth);
            Ui.Button("ForgotPassword", t, "Forgot password", login.ForgotPassword);
            login.codePanel = Ui.Go("CodePanel", t, false);
            login.codeInput = Ui.Input("Code", login.codePanel.transform, "Validation code");
            Ui.Button("SendCode", login.codePanel.transform, "Validate", login.SendCode);
            Ui.Button("NewCode", login.codePanel.transform, "Send a new code", login.AskNewCode);
            login.answerText = Ui.Text("Answer", t);
        }

        static void Dashboard()
        {
            var dashboard = Ui.Add<DashboardManager>("Dashboard", Canvas());
            Ui.Button("Entity", dashboard.transform, "Demo entity", () => dashboard.OpenEntity("1"));
            Ui.Button("Logout", dashboard.transform, "Log out", dashboard.Disconnect);
            Ui.Go("Client").AddComponent<WS_Dashboard>();
        }
    }
}
