using UnityEngine;

/// <summary>
/// The options menu of a lobby widget (edit, delete), shown beside the widget it belongs to.
/// </summary>
public class BrainstormOptionsManager : MonoBehaviour
{
    public BrainstormInfo brainstormInfo;
    public GameObject brainstormOptions;
    public CreateBrainstormPanel createBrainstormPanel;
    public DeleteManager deleteManager;
    public LobbyManager lobbyManager;
    Transform home;

    /// <summary>
    /// Hidden, the menu goes back to its own place: the widget grid holds only widgets.
    /// </summary>
    public void SetActiveOptions(bool value)
    {
        brainstormOptions.SetActive(value);
        if (!value && home != null) brainstormOptions.transform.SetParent(home);
    }

    public void SetBrainstormInfoRef(BrainstormInfo info)
    {
        brainstormInfo = info;
    }

    public void SetParent(Transform parent)
    {
        if (home == null) home = brainstormOptions.transform.parent;
        brainstormOptions.transform.SetParent(parent);
    }

    public void SetPositionOptions(Vector3 position)
    {
        brainstormOptions.transform.position = position;
    }

    /// <summary>
    /// Opens the panel in edit mode, filled with this brainstorm.
    /// </summary>
    public void EditBrainstorm()
    {
        SetActiveOptions(false);
        createBrainstormPanel.SetModeCreation(false);
        createBrainstormPanel.ShowPanel();
        createBrainstormPanel.SetData(brainstormInfo.properties);
    }

    /// <summary>
    /// Deletes this brainstorm once the confirmation panel says yes.
    /// </summary>
    public void AskDeleteBrainstorm()
    {
        SetActiveOptions(false);
        deleteManager.SetInfo(brainstormInfo.properties.idBrainstorm.ToString(), id => lobbyManager.DeleteBrainstormOnBDD(int.Parse(id)));
        deleteManager.ShowPanel();
    }
}
