/*
 * Declares an empty UIBase subclass that adds no members or behavior.
 */
#region Using Directives

using Cute;


using UnityEngine;

#endregion

public class CreateNameMenu : UIBase
{
}
