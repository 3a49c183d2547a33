/*
 * Owns one vote viewer: its subjects, title, position and stored VoteViewerData entries, each
 * shown as a clickable icon. ShowVoteViewer opens a VoteViewer panel for a stored entry, and
 * UnshowVoteViewer animates one away. Both resize the container and rerun CalculateNewPosition so
 * the open panels stay centred in a row. Removed panels wait in voteToDestroy until DestroyViewer
 * runs as their animation callback.
 */
using System.Collections.Generic;
using LeTai.TrueShadow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VoteViewerManager : MonoBehaviour
{
    [Header("Data")]
    public int id;
    public List<Subject> subjects;
    public Vector2 position;
    public List<VoteViewerData<Vote>> voteViewerDatas = new List<VoteViewerData<Vote>>();
    public string title;

    public bool isMoving;

    private VoteViewerCollector voteViewerCollector;
    
    [Header("VoteViewer")]
    public List<VoteViewer> voteViewers = new List<VoteViewer>();
    public GameObject prefabVoteViewer;
    public Transform voteViewerParent;
    public float margin;
    public VoteViewerMovement voteViewerMovement;
    public Button deleteVoteViewer;
    public List<VoteViewer> voteToDestroy = new List<VoteViewer>();
    
    [Header("Title")]
    public TextMeshProUGUI textTitle;
    
    [Header("Icon")]
    public GameObject prefabIconVoteViewer;
    public Transform iconParent;
    private List<IconVoteViewer> iconVoteViewers = new List<IconVoteViewer>();

    public void InitializeManager(int a_id, List<Subject> a_subjects, Vector2 a_position, string a_title){
        id = a_id;
        subjects =  a_subjects;
        // Places the object in world space at z = 1; the position field is not written here.
        transform.position = new Vector3 (a_position.x, a_position.y, 1);
        title = a_title;
        SetTitle();
    }

    public void SetTitle(){
        textTitle.text = title;
    }

    public void SetVoteViewerCollector(VoteViewerCollector a_voteViewerCollector){
        voteViewerCollector = a_voteViewerCollector;
    }

    public void SetInteractBtnDel(bool interact){
        deleteVoteViewer.interactable = interact;
    }


    public void AddIcon(int id, VoteModelType type){
        GameObject iconObject = Instantiate(prefabIconVoteViewer, iconParent);
        IconVoteViewer icon = iconObject.GetComponent<IconVoteViewer>();
        icon.id = id;
        icon.voteViewerManager = this;
        icon.SetImageIcon(type);

        iconVoteViewers.Add(icon);

        // Moves the icon to the index matching its list position; with one other child already
        // under iconParent, the first icon moves from index 1 to 0, so icons stay in front in
        // creation order.
        iconObject.transform.SetSiblingIndex(iconVoteViewers.Count-1);
    }

    
    public void ShowVoteViewer(int id){
        // Vérification que l'id existe
        VoteViewerData<Vote> voteViewerData = voteViewerDatas.Find(x => x.id== id);
        if(voteViewerData != null){
            GameObject voteViewerObject = Instantiate(prefabVoteViewer, voteViewerParent);
            voteViewers.Add(voteViewerObject.GetComponent<VoteViewer>());
            // Initialisation des données et de la position X
            voteViewerObject.GetComponent<VoteViewer>().Initialize(
                id,
                subjects,
                voteViewerData.results,
                voteViewerData.participants,
                voteViewerData.modelTypeSelected
                );
            
            // The width allows one extra slot, minus 1: with 2 open panels it is 5.8*3-1 = 16.4.
            voteViewerParent.GetComponent<RectTransform>().sizeDelta = new Vector2(5.8f*(voteViewers.Count+1)-1, voteViewerParent.GetComponent<RectTransform>().sizeDelta.y);
                    
            // Positionnent
            voteViewerObject.GetComponent<FlexibleAnimationController>().SetStartPosX(GetNewPosX(voteViewers.Count-1, voteViewerObject.GetComponent<RectTransform>().rect.width));

            // The new panel starts at its own slot, then every panel animates to its slot; the
            // last one keeps its entry Y and alpha because isRemoving is false.
            CalculateNewPosition(false);
        }
            
    }

    public void UnshowVoteViewer(int id){
        VoteViewer voteViewer = voteViewers.Find(x => x.id == id);
        if(voteViewer != null){
            voteViewers.Remove(voteViewer);
            voteToDestroy.Add(voteViewer);

            voteViewerParent.GetComponent<RectTransform>().sizeDelta = new Vector2(5.8f*(voteViewers.Count+1)-1, voteViewerParent.GetComponent<RectTransform>().sizeDelta.y);
            
            CalculateNewPosition(true);
            // Animation 
            FlexibleAnimationController animationVoteViewer = voteViewer.GetComponent<FlexibleAnimationController>();
            // The removed panel animates from its current X, with Y between its height and 0 and
            // alpha between 0 and 1; DestroyViewer is passed as the callback.
            animationVoteViewer.SetStartPosX(voteViewer.GetComponent<RectTransform>().anchoredPosition.x);
            animationVoteViewer.SetStartPosY(voteViewer.GetComponent<RectTransform>().rect.height);

            animationVoteViewer.SetEndPosY(0);
            animationVoteViewer.SetStartAlpha(0f);
            animationVoteViewer.SetEndAlpha(1f);
            animationVoteViewer.SetAnimationState(false, DestroyViewer);
        }
    }

    // Permet la suppression des votes après l'animation du retrait
    private void DestroyViewer(string data){
        // Destroys the oldest queued panel, so callbacks are matched to removals in order; the
        // string argument is unused.
        if(voteToDestroy.Count > 0){
                Destroy(voteToDestroy[0].gameObject);
                voteToDestroy.RemoveAt(0);
        }
    }

    /// <summary>
    /// Restarts every open panel's animation at progress 0, reversing, from its current X to the
    /// slot given by GetNewPosX.
    /// </summary>
    public void CalculateNewPosition(bool isRemoving){
        int index = 0;
        foreach (var voteObject in voteViewers)
        {
            var voteComponent = voteObject.GetComponent<FlexibleAnimationController>();
            var voteRect = voteObject.GetComponent<RectTransform>();

            voteComponent.SetProgress(0);
            voteComponent.SetReversing(true);
            voteComponent.SetStartPosX(voteRect.anchoredPosition.x);
            voteComponent.SetEndPosX(GetNewPosX(index, voteRect.rect.width));
            
            // The non-short-circuit | evaluates both sides; every panel except the last one, or
            // all panels when removing, gets start Y 0 and alpha 1, so it only slides sideways.
            if(index < (voteViewers.Count-1) | isRemoving) {
                voteComponent.SetStartPosY(0);
                voteComponent.SetStartAlpha(1f);
            }
            voteComponent.SetAnimationState(true);
            index ++;
        }
    }
    
    public float GetNewPosX(int index, float width){
         // Centres the row on 0: with 3 panels of width 4 and margin 1, indices 0, 1 and 2 give
         // -5, 0 and 5.
         return (index - (voteViewers.Count-1)/2.0f) * (width+margin);
    }

    // ====================================
    //Event To VoteViewerCollector
    // ====================================

    public void RemoveVoteViewer()
    {
        // Only sends the request; this object is destroyed later by
        // VoteViewerCollector.RemoveVoteViewer.
        voteViewerCollector.RequestRemoveVoteViewer(id);
    }
}
