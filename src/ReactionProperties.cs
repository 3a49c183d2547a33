/*
 * Serializable reaction data: each reaction index with the ids of the users who chose it, and a
 * wrapper holding the list.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class ReactionProperties
{
    public int reactionIndex;
    public List<string> usersId = new();
}

[Serializable]
public class ReactionWrapper
{
    public List<ReactionProperties> reactionList = new();
}
