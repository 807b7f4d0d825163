/*
 * Marks a node of a navigation graph with links to its neighbour nodes; the nested Path chains
 * nodes back through parent with the distance accumulated so far, and Start hides the node's
 * sprite.
 */
using UnityEngine;

public class BFPathNode : MonoBehaviour 
{
    public BFPathNode[] neighbours;

    public class Path
    {
        public BFPathNode node;
        public Path parent;
        public float distToThis;

        public Path( BFPathNode node, Path parent, float dist )
        {
            this.node = node;
            this.parent = parent;
            this.distToThis = dist;
        }

        public override bool Equals(object obj)
        {
            if( obj.GetType() == typeof(Path) )
            {
                Path path = obj as Path;

                // Paths count as equal when they end at the same node, whatever route or distance
                // led there.
                return node == path.node;
            }
            else
            {
                return false;
            }
        }
    }

	// Use this for initialization
	void Start ()
    {
        SpriteRenderer spr = GetComponent<SpriteRenderer>();

        spr.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
