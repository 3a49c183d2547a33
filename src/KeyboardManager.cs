using TMPro;
using UnityEngine;
using UnityEngine.Android;

/// <summary>
/// Keeps the first WS_Client found in the scene when Start runs. A client created later is not
/// picked up.
/// </summary>
public class KeyboardManager : MonoBehaviour
{
    public static KeyboardManager Instance;

    private TMP_InputField textBox;

    private WS_Client wsClient;

    private TouchScreenKeyboard keyboard;
    
    [SerializeField]
    private GameManager gameManager;

    void Start()
    {
        wsClient = FindFirstObjectByType<WS_Client>();
    }

    void Update()
    {

    }
    public void OpenKeyboard(TMP_InputField inputField)
    {
    }

    public void CloseKeyboard()
    {
    }

    public void DeleteLetter()
    {
    }

    public void AddLetter(string letter)
    {
    }

    public void SubmitWord()
    {
    }
}
