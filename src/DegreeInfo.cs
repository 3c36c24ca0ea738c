/*
 * Response wrapper that carries the user's degree list in its data field, alongside the standard
 * header.
 */
using System.Collections.Generic;
using Wizard;

public class DegreeInfo : HeaderData 
{
    public DegreeInfoDetail data;
}

public class DegreeInfoDetail
{
    public List<UserDegree> user_degree_list;
}
