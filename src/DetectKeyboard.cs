/*
 * Holds references to three input fields, a touch-screen keyboard and a WS_Client, with an Update
 * that has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DetectKeyboard : MonoBehaviour
{
    private TouchScreenKeyboard keyboard;
    [SerializeField] private TMP_InputField inputFieldCreate;
    [SerializeField] private TMP_InputField inputFieldModify;
    [SerializeField] private TMP_InputField inputFieldName;

    [SerializeField] private WS_Client ws;

    private string currentTarget;

    void Update()
    {
    }
}
