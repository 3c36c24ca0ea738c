/*
 * Base list of AI policies that the typed collections loop over. The list stays null until the
 * first AddPolicy creates it, so callers check HasPolicy before reading PolicyList.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class AIPolicyCollection
    {
        public List<AIPolicyData> PolicyList { get; protected set; }

        public bool HasPolicy { get { return PolicyList != null && 0 < PolicyList.Count; } }

        public AIPolicyCollection()
        {
            PolicyList = null;
        }

        public void AddPolicy( AIPolicyData policy )
        {
            if ( PolicyList == null )
            {
                PolicyList = new List<AIPolicyData>();
            }

            PolicyList.Add( policy );
        }

        public void RemovePolicy( AIPolicyData policy )
        {
            // List.Remove drops only the first equal entry, so a policy added twice stays in the
            // list once.
            if ( PolicyList != null && PolicyList.Contains( policy ) )
            {
                PolicyList.Remove( policy );
            }
        }
    }
}
