/*
 * Holds one payment outcome: a success flag, order id and error message.
 */
namespace BrivoRix.Unity3d
{
    public class Payment
    {
        public bool success;
        public string order_id;
        public string error_msg;
    }
}
