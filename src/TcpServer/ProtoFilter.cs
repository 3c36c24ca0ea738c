/*
 * Contract that accepts raw bytes through input and returns strings from swap_msgs.
 */
using System.Collections.Generic;

namespace TcpServer
{
    public interface ProtoFilter
    {
        void input(byte[] data);
        List<string> swap_msgs();
    }
}
