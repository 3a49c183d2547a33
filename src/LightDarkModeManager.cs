/*
 * Toggles the stored "Mode" preference between 0 (Light) and 1 (Dark), logs the change and raises
 * the static OnChangeColorMode event so listeners can recolour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LightDarkModeManager : MonoBehaviour
{
    [SerializeField] private int currentMode;

    public delegate void ChangeColorMode();
    public static event ChangeColorMode OnChangeColorMode;

    private void Start()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
    }

    public void ChangeColor()
    {
        // Any value other than 0 flips to 0.
        currentMode = currentMode == 0 ? 1 : 0;
        PlayerPrefs.SetInt("Mode", currentMode);
        string modeString = currentMode == 0 ? "Light" : "Dark";
        UserLogManager.Instance.AddLog("Change LightDarkMode to " + modeString + " !");
        OnChangeColorMode();
    }

    public int GetCurrentMode(){
        return currentMode;
    }
}
