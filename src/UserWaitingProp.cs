using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents the properties of a user element in the waiting room, including user ID, image, and name.
/// </summary>
public class UserWaitingProp : MonoBehaviour
{
    /// <summary>
    /// Holds the user id next to the image and name shown for one waiting-room entry.
    /// </summary>
    public int idUser;

    public Image imgUser;

    public TextMeshProUGUI txtUserName;
}
