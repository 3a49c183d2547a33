/*
 * Keeps the client-side set of vote viewer managers in step with incoming JSON messages.
 * GetVoteViewers and NewVoteViewer both find a manager by id, or create and wire one from the
 * prefab. They then add an icon and a VoteViewerData per vote, and ProcessVotes deserialises the
 * results into the concrete vote type picked by the model type. MoveVoteViewer applies positions
 * from move messages. Deletion takes two steps: RequestRemoveVoteViewer sends a request through
 * wsClient, and RemoveVoteViewer unregisters and destroys the manager named in incoming data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;


public class VoteViewerCollector : MonoBehaviour
{
    [Header("Manager")]
    public List<VoteViewerManager> managerList = new List<VoteViewerManager>();
    public VoteManager voteManager;
    /// <summary>
    /// Looked up in Start; both creation paths read its userRole.vote, so they depend on Start
    /// having run first.
    /// </summary>
    private GameManager gameManager;

    [Header("VoteViewer")]
    public Transform parentVoteViewer;
    [Header("Prefabs")]
    public GameObject prefabVoteViewerManager;

    public WS_ViewBrainstorm wsClient;

    void Start(){
        gameManager = GameObject.FindObjectOfType<GameManager>();
    }

    // ====================================
    // Send To The New Viewer Brainstorm
    // ====================================

    public void GetVoteViewers(string jsonData)
    {
        // The payload is an untyped dictionary: id, subjects, position and title describe the
        // manager, and votes holds an array of vote entries; values are plain objects, hence
        // Convert.ToInt32 and ToString.
        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);

        VoteViewerManager voteViewerManager = null;
        
        // An existing manager is reused as is and only gets votes appended, so the payload's
        // subjects, position and title are ignored for it.
        if(CheckVoteViewerExist(Convert.ToInt32(jsonObject["id"]))){
            voteViewerManager = managerList.Find(x => x.id == Convert.ToInt32(jsonObject["id"]));
        }else{
            // Créer un VoteViewerManager

            voteViewerManager = Instantiate(prefabVoteViewerManager, parentVoteViewer).GetComponent<VoteViewerManager>();

            // Données de l'icone
            // Initialisation du manager

            List<Subject> subjects = JsonUtility.FromJson<SubjectWrapper>("{\"subjects\":" + jsonObject["subjects"]+ "}").subjects;
            // JsonUtility only reads objects, so the subjects array text above is wrapped as
            // {"subjects": ...} for SubjectWrapper; position is rebuilt from its own JSON text
            // into a Vector2 with x and y.
            Vector2 position = JsonUtility.FromJson<Vector2>(jsonObject["position"].ToString());
            string title = jsonObject["title"].ToString();
            
            voteViewerManager.InitializeManager(Convert.ToInt32(jsonObject["id"]), subjects, position, title);
            
            // VoteManager
            VoteViewerNewVote voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            // The new-vote control is optional in the prefab; when present, it needs both managers
            // before it can start a vote on this manager's subjects.
            if(voteViewerNewVote != null){
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            // VoteViewerCollector
            voteViewerManager.SetVoteViewerCollector(this);
            // The delete button is interactable only when the user's role allows voting.
            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);
            // Ajout du manager
            managerList.Add(voteViewerManager);
        }
        
        // for each of votes data
        foreach (var itemVote in JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonObject["votes"].ToString()))
        {
            // Each vote entry becomes one icon plus one VoteViewerData; its results array text is
            // wrapped as {"results": ...} so ProcessVotes can read it through VoteViewerDataEmit.
            VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();
            VoteModelType modelType = (VoteModelType)Convert.ToInt32(itemVote["modelTypeSelected"]);
            ParticipantWrapper participantWrapper =JsonUtility.FromJson<ParticipantWrapper>("{\"participants\":" + itemVote["participants"]+ "}");

            voteViewerData.id         = Convert.ToInt32(itemVote["id"]);
            voteViewerData.participants= participantWrapper.participants;
            voteViewerData.modelTypeSelected = modelType;

            voteViewerManager.AddIcon(Convert.ToInt32(itemVote["id"]), modelType);

            string json = "{\"results\":" + itemVote["results"]+ "}";
            // The model type picks the class used for deserialisation: KANO uses PositionVote,
            // SWOT uses MultipleVote, POID_TOP uses SingleVote and YN uses BoolVote; any other
            // value leaves results empty but still adds the data.
            switch (modelType)
            {
                case VoteModelType.KANO:
                    ProcessVotes<PositionVote>(voteViewerData, json);
                    break;
                case VoteModelType.SWOT:
                    ProcessVotes<MultipleVote>(voteViewerData, json);
                    break;
                case VoteModelType.POID_TOP:
                    ProcessVotes<SingleVote>(voteViewerData, json);
                    break;
                case VoteModelType.YN:
                    ProcessVotes<BoolVote>(voteViewerData, json);
                    break;
            }

            // Ajout du voteViewerData
            voteViewerManager.voteViewerDatas.Add(voteViewerData);
        }
       
    }

    // ====================================
    // Send From The Viewer Brainstorm
    // ====================================

    /// <summary>
    /// Permet de récupéré les informations lors de l'ajout d'un vote.
    /// Ajout du jeu de données reçu dans le manager si le manager existe sinon création d'un nouveau.
    /// </summary>
    /// <param name="jsonData"></param>
    public void NewVoteViewer(string jsonData)
    {
        // Récupération des données pour le nouveau VoteViewer
        var jsonObject = JsonConvert.DeserializeObject<VoteViewerDataEmit<Vote>>(jsonData);

        // Parsed once as VoteViewerDataEmit<Vote> for the typed header fields; its base-Vote
        // results are never read, since ProcessVotes parses the whole payload again with the
        // concrete type.
        VoteViewerManager voteViewerManager = null;

        if(CheckVoteViewerExist(jsonObject.idVoteViewerManager)){
            voteViewerManager = managerList.Find(x => x.id == jsonObject.idVoteViewerManager);
        }else{
            // Créer un VoteViewerManager
            voteViewerManager = Instantiate(prefabVoteViewerManager, parentVoteViewer).GetComponent<VoteViewerManager>();

            // Données de l'icone
            // Initialisation du manager

            List<Subject> subjects = jsonObject.subjects;
            Vector2 position = jsonObject.position;
            string title = jsonObject.title;

            voteViewerManager.InitializeManager(jsonObject.idVoteViewerManager, subjects, position, title);

            // VoteManager
            VoteViewerNewVote voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            if(voteViewerNewVote != null){
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            // VoteViewerCollector
            voteViewerManager.SetVoteViewerCollector(this);
            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);


            // Ajout du manager
            managerList.Add(voteViewerManager);
        }
        
        // Unlike GetVoteViewers, one message carries exactly one vote, so one icon and one data
        // entry are added.
        voteViewerManager.AddIcon(jsonObject.idVoteViewer,jsonObject.modelTypeSelected);
        
        VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();

        voteViewerData.id         = jsonObject.idVoteViewer;
        voteViewerData.participants= jsonObject.participants;
        voteViewerData.modelTypeSelected = jsonObject.modelTypeSelected;
        switch (jsonObject.modelTypeSelected)
        {
            case VoteModelType.KANO:
                ProcessVotes<PositionVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.SWOT:
                ProcessVotes<MultipleVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.POID_TOP:
                ProcessVotes<SingleVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.YN:
                ProcessVotes<BoolVote>(voteViewerData, jsonData);
                break;
        }

        // Ajout du voteViewerData
        voteViewerManager.voteViewerDatas.Add(voteViewerData);
    }


    /// <summary>
    /// Deserialises with the concrete type T so subclass fields such as voteData are filled, then
    /// upcasts each group to List&lt;Vote&gt;; groups are appended, so a second call on the same
    /// data object would duplicate them.
    /// </summary>
    private void ProcessVotes<T>(VoteViewerData<Vote> voteViewerData, string jsonData) where T : Vote
    {
        var data = JsonConvert.DeserializeObject<VoteViewerDataEmit<T>>(jsonData);

        foreach (var voteGroup in data.results)
        {   
            List<Vote> itemVotes = voteGroup.Cast<Vote>().ToList(); 
            voteViewerData.results.Add(itemVotes);
        }
    }

    private bool CheckVoteViewerExist(int id){
        return managerList.Exists(x => x.id == id);
    }

    //====================================
    // None json usefull
    //====================================
    [System.Serializable]
    public struct IDWrapper{
        /// <summary>
        /// JsonUtility writes this as {"id": n}, the shape both removal methods exchange.
        /// </summary>
        public int id;
    }

    #region EVENT UTILE FUNCTION
    // =================
    // Send To
    // =================

    #region MOVE_VOTE_VIEWER
    // ----------
    // Move
    // ----------
    public void MoveVoteViewer(string jsonData){
        // Position and isMoving are copied straight onto the manager without animation; an unknown
        // id is ignored.
        VoteViewerMovement.VoteViewerMovementData data =  JsonConvert.DeserializeObject<VoteViewerMovement.VoteViewerMovementData>(jsonData);

        VoteViewerManager voteViewerManager = managerList.Find(x => x.id == data.id);
        if (voteViewerManager != null)
        {
            voteViewerManager.voteViewerMovement.parentRectTransform.anchoredPosition = data.position;
            voteViewerManager.position = data.position;
            voteViewerManager.isMoving = data.isMoving;
        }
    }

    #endregion
    
    
    
    /// <summary>
    /// Logs each stored vote's voteData after testing its concrete type; MultipleVote data is
    /// enumerated and logged item by item.
    /// </summary>
    private void DebugVoteManager(VoteViewerManager voteViewerManager){
        foreach (var item in voteViewerManager.voteViewerDatas)
        {
            foreach (var voteGroup in item.results)
            {   
                foreach (var itemVote in voteGroup)
                {
                    if (itemVote is PositionVote)
                    {
                        Debug.Log(((PositionVote)itemVote).voteData);
                    }
                    else if (itemVote is MultipleVote)
                    {
                        foreach (var spot in (((MultipleVote)itemVote)).voteData)
                        {
                            Debug.Log(spot);
                        }
                        
                    }
                    else if (itemVote is SingleVote)
                    {
                        Debug.Log(((SingleVote)itemVote).voteData);
                    }
                    else if (itemVote is BoolVote)
                    {
                        Debug.Log(((BoolVote)itemVote).voteData);
                    }
                }
            }
        }
    }
    #region VOTE_VIEWER_DELETE
    // ----------
    // Delete
    // ----------

    /// <summary>
    /// Requête le serveur pour supprimer un voteViewerManager en boucle
    /// </summary>
    /// <param name="id"></param>
    public void RequestRemoveVoteViewer(int id)
    {
        // Sends the request only for a known id and leaves the local manager untouched; the actual
        // removal happens in RemoveVoteViewer.
        if(managerList.Find(x => x.id == id) != null){
            IDWrapper data = new IDWrapper();
            data.id = id;
            wsClient.CreateRequest("removeVoteViewer", JsonUtility.ToJson(data));
        }
    }


    public void RemoveVoteViewer(string data)
    {
        // An id with no manager does nothing; otherwise the manager is unregistered before its
        // GameObject is destroyed.
        int id = JsonUtility.FromJson<IDWrapper>(data).id;
        VoteViewerManager voteViewerManager = managerList.Find(x => x.id == id);
        if (voteViewerManager != null)
        {
            managerList.Remove(voteViewerManager);
            Destroy(voteViewerManager.gameObject);
        }
    }
    #endregion
    
    
    #endregion
}
