/*
 * A ScriptableObject asset, created from the asset menu, that stores seven on/off flags describing
 * which brainstorm actions are enabled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BrainstormActions", menuName = "ScriptableObjects/BrainstormActions", order = 1)]
public class BrainstormActions : ScriptableObject
{
    public bool modification;
    public bool delete;
    public bool move;
    public bool vote;
    
    public bool selections;
    public bool sectionInteraction;
    
    public bool createSection;
}
