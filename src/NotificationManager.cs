/*
 * Shows one shared notification object on the Canvas: the first call creates it, positioned by the
 * active scene's name for the desktop or mobile brainstorm view, and later calls reactivate the
 * same instance. Each call raises notificationNumber, which NotificationObject reads for its
 * counter, before passing the JSON payload on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class NotificationManager : MonoBehaviour
{
    public GameObject notificationPrefab;

    private GameObject notification;

    public int notificationNumber = 0;
    
    public void NewNotification(string notificationReceived)
    {
        if (!notification)
        {
            GameObject newNotification = Instantiate(notificationPrefab, GameObject.Find("Canvas").transform);
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name == "Brainstorm-View")
                newNotification.transform.localPosition = new Vector3(760,340,0);
            else if (scene.name == "Brainstorm-View - Mobile")
                newNotification.transform.localPosition = new Vector3(450, 650, 0);
            notification = newNotification;
        }
        else
        {
            notification.SetActive(true);
        }
        
        notificationNumber++;
        notification.GetComponent<NotificationObject>().SetNotification(notificationReceived); 
    }
}
