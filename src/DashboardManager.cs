using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The dashboard's buttons: open an entity's brainstorm lobby, or log out.
/// </summary>
public class DashboardManager : MonoBehaviour
{
    private GameManager gameManager;

    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// The lobby opens once the server has answered with the entity's tokens.
    /// </summary>
    public void OpenEntity(string entityId)
    {
        StartCoroutine(ConnectToEntity(entityId));
    }

    private IEnumerator ConnectToEntity(string entityId)
    {
        string oldToken = gameManager.accessToken;
        ApiManager.Instance.ConnectToEntity(entityId);
        yield return new WaitUntil(() => gameManager.accessToken != oldToken);
        gameManager.entityID = entityId;
        SceneManager.LoadScene(gameManager.plateforme == "Mobile" ? "BrainstormLobby - Mobile" : "BrainstormLobby");
    }

    public void Disconnect()
    {
        ApiManager.Instance.SendDeconnection();
    }
}
