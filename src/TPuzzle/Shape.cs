/*
 * A target shape made of GridElement cells. Until it is cleared, each Update checks every cell and
 * sets Cleared once all are covered, then stops checking until Reset clears the flag and every
 * cell's count. Two context-menu commands work against MinigameConfig's Elements. One collects
 * Grid from children and copies the pieces' current poses into ElementsFinalTransform. The other
 * puts the pieces back into those stored poses.
 */
using UnityEngine;

namespace TPuzzle
{
	public class Shape : MonoBehaviour {
		
		public GridElement[] Grid;
        public Transform[] ElementsFinalTransform;
        private bool cleared = false;
		
		public bool Cleared
		{
			get { return cleared; }
		}
		
		void Start () {
			// This only logs. With an empty Grid the loop finds no uncovered cell, so Cleared
			// becomes true on the first Update.
			if(Grid == null || Grid.Length<1)
				Debug.LogError(string.Format("Grid of shape named {0} is null or empty", gameObject.name));
		}
		
		void Update () {
			if(cleared)
				return;
			
			foreach(GridElement ge in Grid)
			{
				if(!ge.Covered)
					return;
			}
			cleared = true;
		}
		
		public void Reset()
		{
			cleared = false;
			foreach(GridElement ge in Grid)
				ge.Reset();
		}




        [ContextMenu("Finish setting")]
        void Finish()
        {
            Grid = this.transform.GetComponentsInChildren<GridElement>();
            // Elements and ElementsFinalTransform are paired by index, so ElementsFinalTransform
            // needs at least as many entries. Position comes from each piece's parent, while
            // rotation and scale come from the piece, matching how MovableElement stores them.
            for (int i = 0; i < MinigameConfig.Instance.Elements.Length; i++)
            {
                ElementsFinalTransform[i].position = MinigameConfig.Instance.Elements[i].transform.parent.position;
                ElementsFinalTransform[i].rotation = MinigameConfig.Instance.Elements[i].transform.rotation;
                ElementsFinalTransform[i].localScale = MinigameConfig.Instance.Elements[i].transform.localScale;
            }
        }

        [ContextMenu("Test setting")]
        void Test()
        {
            for (int i = 0; i < MinigameConfig.Instance.Elements.Length; i++)
            {
                MinigameConfig.Instance.Elements[i].transform.parent.position = ElementsFinalTransform[i].position;
                MinigameConfig.Instance.Elements[i].transform.rotation = ElementsFinalTransform[i].rotation;
                MinigameConfig.Instance.Elements[i].transform.localScale = ElementsFinalTransform[i].localScale;
            }
        }
	}
}
