/*
 * Carries the jump arguments from a guide row to the action that JumpMgr returns.
 */
namespace Zenvalor
{
    public class JumpTipsParams
    {
        public string url;
        public int id;
        public object[] paramlist;
        public int selectClassId;
        public int section_id;
    }
}
