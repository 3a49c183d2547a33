using UnityEngine;

/// <summary>
/// The options menu of a lobby widget (edit, delete), shown beside the widget it belongs to.
/// </summary>
public class BrainstormOptionsManager : MonoBehaviour
{
    public BrainstormInfo brainstormInfo;
    public GameObject brainstormOptions;

    public void SetActiveOptions(bool value)
    {
        brainstormOptions.SetActive(value);
    }

    public void SetBrainstormInfoRef(BrainstormInfo info)
    {
        brainstormInfo = info;
    }

    public void SetParent(Transform parent)
    {
        brainstormOptions.transform.SetParent(parent);
    }

    public void SetPositionOptions(Vector3 position)
    {
        brainstormOptions.transform.position = position;
    }
}
