using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Runs the player in the test: the server stand-in on a free loopback port, the scenes the player
/// builds, the player's commands, and frames until something shows.
/// </summary>
sealed class PlayerRun : IDisposable
{
    static readonly StringWriter console = new StringWriter();
    static readonly TextWriter synced = TextWriter.Synchronized(console);
    readonly WebApplication server;
    readonly Commands commands = new Commands(synced);
    public readonly string url;

    readonly bool mobile;

    public PlayerRun(int tokenLifeSeconds = 3600, bool mobile = false)
    {
        this.mobile = mobile;
        Console.SetOut(synced);
        lock (synced) console.GetStringBuilder().Clear();
        // Off the loop's thread: the loop's context only runs during frames.
        server = System.Threading.Tasks.Task.Run(() => Server.ServerProgram.Start(0, TimeSpan.FromSeconds(tokenLifeSeconds))).Result;
        url = server.Urls.First();
        World.New();
        Restart();
    }

    /// <summary>Starts the player again, keeping its settings (as quitting and starting again does).</summary>
    public void Restart()
    {
        EngineLoop.Reset();
        Program.Start(url, mobile);
    }

    /// <summary>
    /// Carries out a command inside a frame, where the player does; like a person, it waits (up to
    /// a few seconds) for the object it names to show.
    /// </summary>
    public void Do(string line)
    {
        for (int attempt = 0; ; attempt++)
        {
            Exception failure = null;
            EngineLoop.input = () =>
            {
                EngineLoop.input = null;
                try { commands.Execute(line); }
                catch (Exception e) { failure = e; }
            };
            EngineLoop.Frame(0.05f);
            if (failure == null) return;
            if (!(failure is ArgumentException) || attempt == 100)
                throw new InvalidOperationException(failure.Message + "; the log ends with: " + LogTail(), failure);
            Thread.Sleep(10);
        }
    }

    public string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Runs frames (a twentieth of a second each) until the condition holds.</summary>
    public void Until(Func<bool> condition, string what)
    {
        for (int i = 0; i < 600; i++)
        {
            EngineLoop.Frame(0.05f);
            if (condition()) return;
            Thread.Sleep(10);
        }
        Assert.Fail("Timed out waiting for " + what + "; the log ends with: " + LogTail());
    }

    static string LogTail()
    {
        string log = console.ToString();
        return log.Substring(Math.Max(0, log.Length - 1500));
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) { EngineLoop.Frame(0.05f); Thread.Sleep(5); }
    }

    public void UntilScene(string name) => Until(() => Scene == name && Commands.Find("Canvas") != null, "scene " + name);

    public static T Find<T>(string path) => Commands.Find(path).GetComponent<T>();

    public static string Text(string path) => Find<TMPro.TMP_Text>(path).text;

    /// <summary>The last code the server mailed to that address.</summary>
    public static string MailedCode(string email)
        => Regex.Matches(console.ToString(), "\\[mail to " + Regex.Escape(email) + "\\] .*code is (\\d+)").Last().Groups[1].Value;

    public void LogIn(string email, string password)
    {
        UntilScene(mobile ? "Login - Mobile" : "Login");
        Do("type Canvas/Login/Email " + email);
        Do("type Canvas/Login/Password " + password);
        Do("click Canvas/Login/SendPassword");
        Until(() => Commands.Find("Canvas/Login/CodePanel") != null, "the code panel");
        Do("type Canvas/Login/CodePanel/Code " + MailedCode(email));
        Do("click Canvas/Login/CodePanel/SendCode");
        UntilScene(mobile ? "Dashboard - Mobile" : "Dashboard");
    }

    /// <summary>Opens the lobby and waits, as a person would, until the entity's members have arrived.</summary>
    public void OpenLobby()
    {
        Do("click Canvas/Dashboard/Entity");
        UntilScene(mobile ? "BrainstormLobby - Mobile" : "BrainstormLobby");
        var members = typeof(CreateBrainstormPanel).GetField("jsonMembers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Until(() => members.GetValue(Commands.Find("Canvas").transform.Find("CreatePanel").GetComponent<CreateBrainstormPanel>()) != null, "the members");
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        System.Threading.Tasks.Task.Run(() => server.StopAsync(new CancellationTokenSource(200).Token)).Wait();
    }
}
