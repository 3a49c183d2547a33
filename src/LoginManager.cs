using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The login scene's form: password, then the mailed code; forgot password, new code and OAuth
/// show the server's answer.
/// </summary>
public class LoginManager : MonoBehaviour
{
    public TMP_InputField emailInput;
    public TMP_InputField passwordInput;
    public TMP_InputField codeInput;
    public GameObject codePanel;
    public TextMeshProUGUI answerText;

    public void SendPassword()
    {
        ApiManager.Instance.SendPwd(emailInput.text, passwordInput.text, ShowCodePanel);
    }

    public void SendCode()
    {
        // Scene 0 opens the socket again with the new token, then checks it.
        ApiManager.Instance.SendValidationCode(emailInput.text, codeInput.text, _ => SceneManager.LoadScene(0));
    }

    public void ForgotPassword()
    {
        ApiManager.Instance.SendForgot(emailInput.text, ShowAnswer);
    }

    public void AskNewCode()
    {
        ApiManager.Instance.AskNewValidationCode(emailInput.text, ShowAnswer);
    }

    public void OAuth()
    {
        ApiManager.Instance.OAuth(emailInput.text, ShowAnswer);
    }

    private void ShowCodePanel(string message)
    {
        codePanel.SetActive(true);
        ShowAnswer(message);
    }

    private void ShowAnswer(string message)
    {
        answerText.text = message;
    }
}
