/*
 * Runs the player end to end through the account flows. Every test opens its own PlayerRun in a
 * using block and drives the screens with "type" and "click" commands on object paths. It then
 * waits on scene names or conditions and checks PlayerPrefs, on-screen texts and GameManager
 * fields. The tokens stored under accessToken and refreshToken are what carry a session across
 * run.Restart, so several tests set or read them between steps.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 7: start, log-in, OAuth, forgot password, log-out, token refresh, dashboard.</summary>
public class AccountTests
{
    [Fact]
    public void StartOpensLoginWithoutTokenAndDashboardWithAStoredOne()
    {
        using var run = new PlayerRun();
        run.UntilScene("Login");
        run.LogIn("ada@example.com", "ada-pass");
        // The log-in stored tokens and the restart keeps them, so the start is expected to skip
        // the login screen and open the dashboard.
        run.Restart();
        run.UntilScene("Dashboard");
        // Tokens the server never issued replace the stored ones, so on the next restart the start
        // must fall back to the login scene.
        PlayerPrefs.SetString("accessToken", "refused");
        PlayerPrefs.SetString("refreshToken", "refused");
        run.Restart();
        run.UntilScene("Login");

        // With the API out of reach while the socket answers, the start goes on to the login scene.
        PlayerPrefs.SetString("serverUrl", "http://127.0.0.1:9");
        EngineLoop.Reset();
        Player.Program.Start(null, false);
        run.UntilScene("Login");
    }

    [Fact]
    public void WrongPasswordAndWrongCodeKeepTheFormAndTheRightOnesStoreTokens()
    {
        using var run = new PlayerRun();
        run.UntilScene("Login");
        run.Do("type Canvas/Login/Email ada@example.com");
        run.Do("type Canvas/Login/Password nope");
        run.Do("click Canvas/Login/SendPassword");
        // Twenty frames leave time for the server's refusal of the wrong password; the code panel
        // must still be absent afterwards.
        run.Frames(20);
        Assert.Null(Player.Commands.Find("Canvas/Login/CodePanel"));
        run.Do("type Canvas/Login/Password ada-pass");
        run.Do("click Canvas/Login/SendPassword");
        run.Until(() => Player.Commands.Find("Canvas/Login/CodePanel") != null, "the code panel");
        Assert.Equal("A validation code was sent to ada@example.com", PlayerRun.Text("Canvas/Login/Answer"));
        // A code with a letter in it cannot match the mailed one, so after twenty frames the scene
        // must still be Login.
        run.Do("type Canvas/Login/CodePanel/Code 000000x");
        run.Do("click Canvas/Login/CodePanel/SendCode");
        run.Frames(20);
        Assert.Equal("Login", run.Scene);
        // The right code is read back from what the server mailed to this address.
        run.Do("type Canvas/Login/CodePanel/Code " + PlayerRun.MailedCode("ada@example.com"));
        run.Do("click Canvas/Login/CodePanel/SendCode");
        run.UntilScene("Dashboard");
        Assert.NotEqual("", PlayerPrefs.GetString("accessToken"));
        // The signed-in member's id is kept as a string on the GameManager, and Ada is expected to
        // be member 1.
        Assert.Equal("1", Object.FindFirstObjectByType<GameManager>().idMember);
    }

    [Fact]
    public void OAuthShowsItsAnswer()
    {
        using var run = new PlayerRun();
        run.UntilScene("Login");
        run.Do("type Canvas/Login/Email bea@example.com");
        run.Do("click Canvas/Login/OAuth");
        // Only the answer line is checked: it must mention oauth once the request comes back.
        run.Until(() => PlayerRun.Text("Canvas/Login/Answer").Contains("oauth"), "the OAuth answer");
    }

    [Fact]
    public void ForgotPasswordAndNewCodeAreMailed()
    {
        using var run = new PlayerRun();
        run.UntilScene("Login");
        run.Do("type Canvas/Login/Email cid@example.com");
        // Forgot password needs only the e-mail field filled, not the password.
        run.Do("click Canvas/Login/ForgotPassword");
        run.Until(() => PlayerRun.Text("Canvas/Login/Answer") == "A mail was sent to cid@example.com", "the forgot answer");
        run.Do("type Canvas/Login/Password cid-pass");
        run.Do("click Canvas/Login/SendPassword");
        run.Until(() => Player.Commands.Find("Canvas/Login/CodePanel") != null, "the code panel");
        // The first code is read before asking for a new one, so the comparison shows that NewCode
        // mailed a different code.
        string first = PlayerRun.MailedCode("cid@example.com");
        run.Do("click Canvas/Login/CodePanel/NewCode");
        run.Until(() => PlayerRun.Text("Canvas/Login/Answer").StartsWith("A new validation code"), "the new code");
        Assert.NotEqual(first, PlayerRun.MailedCode("cid@example.com"));
    }

    [Fact]
    public void LogOutDeletesTokensAndGoesBackToLogin()
    {
        using var run = new PlayerRun();
        run.LogIn("ada@example.com", "ada-pass");
        run.Do("click Canvas/Dashboard/Logout");
        run.UntilScene("Login");
        Assert.False(PlayerPrefs.HasKey("accessToken"));
    }

    [Fact]
    public void ExpiredTokenIsRefreshedOnceAndARefusedRefreshLeadsToLogin()
    {
        // A token life of two seconds lets the test wait out the access token with a 2.1 s sleep.
        using var run = new PlayerRun(tokenLifeSeconds: 2);
        run.LogIn("ada@example.com", "ada-pass");
        run.OpenLobby();
        string token = PlayerPrefs.GetString("accessToken");
        System.Threading.Thread.Sleep(2100);
        string members = null;
        // This request goes out with the expired access token. The members only arrive if
        // ApiManager refreshes once and retries, and the stored access token must then differ from
        // the old one.
        ApiManager.Instance.SendRequest("/v1/entity/members.php", m => members = m);
        run.Until(() => members != null, "the members after the refresh");
        Assert.NotEqual(token, PlayerPrefs.GetString("accessToken"));

        // Logging out on another device revokes this one's tokens: the refresh is refused.
        using (var otherDevice = new Peer(run.url, "ada@example.com", "ada-pass")) otherDevice.LogOut();
        // Waiting past two seconds again expires the token issued by the refresh, so this request
        // must attempt a refresh with a revoked refresh token.
        System.Threading.Thread.Sleep(2100);
        // The answer is ignored; the refused refresh is expected to end the session and bring back
        // the login scene.
        ApiManager.Instance.SendRequest("/v1/entity/members.php", m => { });
        run.UntilScene("Login");
    }

    [Fact]
    public void DashboardOpensTheEntityLobbyAndLeaveLobbyComesBack()
    {
        using var run = new PlayerRun();
        run.LogIn("bea@example.com", "bea-pass");
        run.OpenLobby();
        // The lobby opened belongs to the dashboard's entity, expected to be entity 1.
        Assert.Equal("1", Object.FindFirstObjectByType<GameManager>().entityID);
        run.Do("click Canvas/Back");
        run.UntilScene("Dashboard");
    }
}
