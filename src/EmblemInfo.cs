/*
 * Response wrapper that carries the user's emblem list in its data field, alongside the standard
 * header.
 */
using System.Collections.Generic;
using Wizard;

public class EmblemInfo : HeaderData 
{
    public EmblemInfoDetail data;
}

public class EmblemInfoDetail 
{
    public List<UserEmblem> user_emblem_list;
}
