/*
 * Exposes a root node, dictionary hierarchy dumps (one overload takes onlyVisibleNode) and a float
 * port size.
 */
using System.Collections.Generic;

namespace Poco
{
    public interface IDumper
    {
        AbstractNode getRoot();
        Dictionary<string, object> dumpHierarchy();
        Dictionary<string, object> dumpHierarchy(bool onlyVisibleNode);
        List<float> getPortSize();
    }
}
