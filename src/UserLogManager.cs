using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Keeps a log of what the user did, with where in the code it was noted.
/// </summary>
public class UserLogManager
{
    private static UserLogManager instance;

    public static UserLogManager Instance => instance ??= new UserLogManager();

    public void AddLog(string message, [CallerMemberName] string member = "", [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
    {
        string fileName = file.Replace('\\', '/');
        fileName = fileName.Substring(fileName.LastIndexOf('/') + 1);
        Debug.Log("[UserLog] " + message + " (" + member + ", " + fileName + ":" + line + ")");
    }
}
