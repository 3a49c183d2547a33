using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Reflection;

/// <summary>
/// Manages the data related to vote types and mappings.
/// This class initializes a dictionary that maps vote model types to their corresponding data structure types.
/// </summary>
public class VoteManager_Data : MonoBehaviour
{
    [Header("Vote Data")]
    [SerializeField]
    public List<Subject> subjects;

    public List<Vote> votes = new List<Vote>();

    /// <summary>
    /// One inner list per entry in the deserialized results, kept in received order.
    /// </summary>
    public List<List<Vote>> results = new List<List<Vote>>();

    public List<VoteParticipant> participants = new List<VoteParticipant>();

    public Dictionary<VoteModelType, System.Type> voteTypeMappings;

    /// <summary>
    /// -1 is the starting value before SetIdVoteViewer is called.
    /// </summary>
    public int idVoteViewer = -1;

    [Header("Vote Type")]
    public VoteType voteType;

    [Header("Vote Model")]
    public VoteModelType modelTypeSelected;

    [Header("Vote Phase")]
    public Phase phase = new Phase();

    /// <summary>
    /// The mapping is built in Awake, so SetVotes and SetResults must not run before this object
    /// has awakened.
    /// </summary>
    private void Awake()
    {
        // Initialize the dictionary mapping vote model types to their respective data structures
        voteTypeMappings = new Dictionary<VoteModelType, System.Type>
        {
            { VoteModelType.KANO, typeof(PositionVote) }, // Maps KANO to PositionVote
            { VoteModelType.SWOT, typeof(MultipleVote) }, // Maps SWOT/FFOM to MultipleVote
            { VoteModelType.POID_TOP, typeof(SingleVote) }, // Maps POID/TOP to SingleVote
            { VoteModelType.YN, typeof(BoolVote) } // Maps YN to BoolVote
        };
    }

    public void SetIdVoteViewer(int id)
    {
        this.idVoteViewer = id;
    }

    public void SetSubject(List<Subject> subjects)
    {
        this.subjects = subjects;
    }

    /// <summary>
    /// Appends rather than replaces, so earlier votes are kept.
    /// </summary>
    public void SetVotes<T>(List<T> newVotes) where T : Vote
    {
        this.votes.AddRange(newVotes);
    }

    /// <summary>
    /// Sets the list of votes by deserializing the provided JSON string based on the vote model type.
    /// </summary>
    /// <param name="json">JSON string containing the votes data.</param>
    public void SetVotes(string json)
    {
        // Votes are appended, not replaced; calling twice with the same JSON duplicates them.
        Debug.Log(json);
        // Check if there is a valid mapping for the selected vote model type
        if (this.voteTypeMappings.TryGetValue(this.modelTypeSelected, out Type concreteType))
        {
            // Create the generic VoteWrapper type using the concrete type (e.g., MultipleVote, SingleVote, etc.)
            Type wrapperType = typeof(VoteWrapper<>).MakeGenericType(concreteType);

            // Deserialize the JSON into a VoteWrapper object using Newtonsoft.Json
            object wrapperInstance = JsonConvert.DeserializeObject(json, wrapperType);

            // Get the 'votes' field from the VoteWrapper class using reflection
            FieldInfo votesField = wrapperType.GetField("votes");

            if (votesField != null)
            {
                // Get the list of votes (IEnumerable) from the deserialized VoteWrapper object
                IEnumerable votes = (IEnumerable)votesField.GetValue(wrapperInstance);

                // Cast the object to a list of Vote objects and add them to this.votes list
                foreach (object item in votes)
                {
                    this.votes.Add((Vote)item);
                }
            }
            else
            {
                // Log an error if the 'votes' field was not found in the wrapper type
                Debug.LogError("Field 'votes' not found on type " + wrapperType.Name);
                UserLogManager.Instance.AddLog(" Field votes not found on type : " + wrapperType.Name);
            }
        }
        else
        {
            // Log an error if the vote model type is not recognized in the dictionary
            Debug.LogError(" ERROR : MODEL NOT RECOGNIZED -> " + this.modelTypeSelected.ToString());
            UserLogManager.Instance.AddLog(string.Format("Model not recognized : {0}", this.modelTypeSelected));
        }

    }

    /// <summary>
    /// Sets the results by deserializing the provided JSON string based on the vote model type.
    /// </summary>
    /// <param name="json">JSON string containing the results data.</param>
    public void SetResults(string json)
    {
        // Results are replaced as a whole on each call, unlike votes.
        this.results.Clear(); // Clear previous results to avoid duplicates

        // Check if there is a valid mapping for the selected vote model type
        if (this.voteTypeMappings.TryGetValue(this.modelTypeSelected, out Type concreteType))
        {
            // Create the generic type for ResultVote<T> using the concrete type (e.g., MultipleVote, SingleVote, etc.)
            Type resultVoteType = typeof(ResultVote<>).MakeGenericType(concreteType);

            // Deserialize the JSON into a ResultVote<T> object using Newtonsoft.Json
            object resultVoteInstance = JsonConvert.DeserializeObject(json, resultVoteType);

            // Get the 'results' field from the ResultVote<T> class using reflection
            FieldInfo resultsField = resultVoteType.GetField("results");

            if (resultsField != null)
            {
                // Get the IEnumerable object containing the results from the deserialized object
                IEnumerable results = (IEnumerable)resultsField.GetValue(resultVoteInstance);

                // index follows the position of the inner list just added, so results[index] is
                // always that list.
                int index = 0;
                // Iterate through each result list (each one corresponds to a vote type, e.g., multiple votes)
                foreach (object result in results)
                {
                    // Initialize a new list to hold the votes for this specific result
                    this.results.Add(new List<Vote>());

                    // Iterate through each vote in the current result and add it to the respective list
                    foreach (var item in (IEnumerable)result)
                    {
                        this.results[index].Add((Vote)item); // Cast each item to Vote and add it
                    }
                    index++;
                }
            }
            else
            {
                // Log an error if the 'results' field is not found in the ResultVote<T> type
                Debug.LogError("Field 'results' not found on type " + resultVoteType.Name);
                UserLogManager.Instance.AddLog("Field results not found on type : " + resultVoteType.Name);
            }
        }
        else
        {
            // Log an error if the vote model type is not recognized in the dictionary
            Debug.LogError(" ERROR : MODEL NOT RECOGNIZED -> " + this.modelTypeSelected.ToString());
            UserLogManager.Instance.AddLog(string.Format("Model not recognized : {0}", this.modelTypeSelected));
        }
    }

    /// <summary>
    /// Replaces the previous results, copying each inner list as a new List&lt;Vote&gt;.
    /// </summary>
    public void SetResults<T>(List<List<T>> result) where T : Vote
    {
        int index = 0;
        this.results.Clear();
        foreach (List<T> subjectVotes in result)
        {
            this.results.Add(new List<Vote>());

            this.results[index].AddRange(subjectVotes);

            index++;
        }
    }

    public void SetModelVote(VoteModelType modelType)
    {
        this.modelTypeSelected = modelType;
    }

    /// <summary>
    /// Sets the voting type based on the provided enumeration value.
    /// </summary>
    /// <param name="voteType">The voting type to set.</param>
    public void SetTypeVote(VoteType voteType)
    {
        this.voteType = voteType;
    }

    /// <summary>
    /// Sets the voting type based on the provided string value.
    /// </summary>
    /// <param name="voteType">The voting type as a string.</param>
    public void SetTypeVote(string voteType)
    {
        // Enum.Parse is case-sensitive here and throws on names not defined in VoteType.
        this.voteType = (VoteType)Enum.Parse(typeof(VoteType), voteType);
    }

    /// <summary>
    /// Both phase counters are set together.
    /// </summary>
    public void SetPhase(int valueVotePhase, int valueRemakeVotePhase)
    {
        this.phase.votePhase = valueVotePhase;
        this.phase.remakeVotePhase = valueRemakeVotePhase;
    }
}
