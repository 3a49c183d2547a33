// Stand-in for the engine's player: the program's start. Runs frames continuously from scene 0 and
// carries out the commands read on standard input, one a line.
// Usage: dotnet run --project stubs/Player -- [--server URL] [--mobile]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int server = Array.IndexOf(args, "--server");
            Start(server >= 0 ? args[server + 1] : null, Array.IndexOf(args, "--mobile") >= 0);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            var commands = new Commands(Console.Out);
            var clock = Stopwatch.StartNew();
            double last = 0;
            float resumeAt = 0;
            EngineLoop.input = () =>
            {
                if (Time.time < resumeAt || !lines.TryTake(out string line)) return;
                if (line.Trim() == "quit") Application.Quit();
                else
                {
                    try { resumeAt = Time.time + commands.Execute(line); }
                    catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
                }
            };
            while (!Application.quitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.Frame((float)(now - last));
                last = now;
                Thread.Sleep(15);
            }
            EngineLoop.Quit();
        }

        /// <summary>Points the settings at the server, sets the screen, registers the scenes and loads scene 0.</summary>
        public static void Start(string server, bool mobile)
        {
            if (server != null)
            {
                server = server.TrimEnd('/');
                PlayerPrefs.SetString("serverUrl", server);
                PlayerPrefs.SetString("socketUrl", "ws" + server.Substring(server.IndexOf(':')));
                PlayerPrefs.SetString("photoUrl", server + "/unsplash");
            }
            Screen.width = mobile ? 1080 : 1920;
            Screen.height = mobile ? 1920 : 1080;
            Scenes.Register();
            EngineLoop.Init();
            SceneManager.LoadScene(0);
        }
    }
}
