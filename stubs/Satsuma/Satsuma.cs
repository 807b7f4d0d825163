// Stand-in for the Satsuma graph library: a graph whose nodes the program adds and deletes
// (CustomGraph), each node with an identifier of its own and a tag that the program sets.
using System.Collections.Generic;

namespace Satsuma
{
    /// <summary>A node of a graph: its identifier, unique in its graph, and the program's tag.</summary>
    public class Node
    {
        public Node(long id) { Id = id; }

        public long Id { get; }

        public object Tag { get; set; }
    }

    /// <summary>A graph that the program builds: nodes added and deleted one by one.</summary>
    public class CustomGraph
    {
        readonly List<Node> nodes = new List<Node>();
        long nextId = 1;

        public Node AddNode()
        {
            var node = new Node(nextId++);
            nodes.Add(node);
            return node;
        }

        public void DeleteNode(Node node) { nodes.Remove(node); }

        /// <summary>Deletes every node.</summary>
        public void Clear() { nodes.Clear(); }
    }
}
