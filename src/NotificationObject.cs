/*
 * Drives the banner for anonymous notes: SetNotification queues each incoming note and shows the
 * counter, and ShowAnonymousPanel opens the organiser's confirm panel for the first queued note.
 * ChangeNotification widens the banner from 100 to 500, waits two seconds and shrinks it back,
 * with canClose marking that an opening must be followed by a close. The counter text comes from
 * NotificationManager.notificationNumber through the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.TextCore.Text;

public class NotificationObject : MonoBehaviour
{
    private GameManager gameManager;

    private OrganisatorManager organisatorManager;
    /// <summary>
    /// Notes waiting for review; ShowAnonymousPanel opens index 0, and the banner hides itself only
    /// once this list is empty.
    /// </summary>
    public List<NewNoteProperties> waitingAnonymousNote = new List<NewNoteProperties>();

    /// <summary>
    /// Cleared once a note is shown and set again when the confirm canvas is closed, so a second
    /// click does not replace the note on screen.
    /// </summary>
    public bool nextAnonymous = true;
    
    public RectTransform notifBkgd;
    public AnimationCurve openCurve;

    public TextMeshProUGUI notifNumber;
    public TextMeshProUGUI notifText;

    private bool canClose = false;

    public void SetNotification(string notificationValue)
    {
        NewNoteProperties newNoteProperties =
            JsonUtility.FromJson<NewNoteProperties>(notificationValue);
        waitingAnonymousNote.Add(newNoteProperties);
        if (!gameManager)
        {
            gameManager = FindObjectOfType<GameManager>();
        }
        
        notifNumber.transform.parent.gameObject.SetActive(true);
        notifNumber.text = gameManager.notificationManager.notificationNumber.ToString();
        
        if (!canClose)
        {
            notifText.text = "new anonymous note";
            canClose = true;
            // An animation starts only from the collapsed width of 100, so a banner that is
            // already open or moving just keeps its new text.
            if (notifBkgd.sizeDelta.x == 100)
            {
                StartCoroutine(ChangeNotification(500));
            }
        }
    }

    public IEnumerator ChangeNotification(float targetLength)
    {
        float duration = 0.5f;

        float startTime = Time.time;

        Vector2 initialSizeBkgd = notifBkgd.sizeDelta;

        // elapsedTime goes from 0 to 1 over half a second and openCurve reshapes it before the
        // width blend; with a linear curve, 0.25 s into an opening from 100 to 500 gives a width
        // of 300.
        while (Time.time < startTime + duration)
        {
            float elapsedTime = (Time.time - startTime) / duration;

            float adjustedTime = openCurve.Evaluate(elapsedTime);
            float width = Mathf.Lerp(initialSizeBkgd.x, targetLength, adjustedTime);

            notifBkgd.sizeDelta = new Vector2(width, initialSizeBkgd.y);
            yield return null;
        }

        notifBkgd.sizeDelta = new Vector2(targetLength, initialSizeBkgd.y);

        // After an opening canClose is still true, so the banner waits two seconds and shrinks;
        // that shrinking run then sees canClose false and hides the object if no notes wait.
        if (canClose)
        {
            yield return new WaitForSeconds(2);
            StartCoroutine(ChangeNotification(100));
            canClose = false;
        }
        else if (waitingAnonymousNote.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowAnonymousPanel()
    {
        if (waitingAnonymousNote.Count > 0)
        {
            if (!organisatorManager)
            {
                organisatorManager = FindObjectOfType<OrganisatorManager>();
            }

            if (!organisatorManager.confirmAnonymousCanvas.activeSelf)
            {
                nextAnonymous = true;
            }

            if (nextAnonymous)
            {
                notifNumber.transform.parent.gameObject.SetActive(true);
                notifNumber.text = gameManager.notificationManager.notificationNumber.ToString();
                nextAnonymous = false;
                organisatorManager.SetAnonymousCanvas(waitingAnonymousNote[0]);
            }
        }
        else
        {
            notifText.text = "no more anonymous note";
            canClose = true;
            if (notifBkgd.sizeDelta.x == 100)
            {
                StartCoroutine(ChangeNotification(500));
            }
        }
    }
}
