using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a windows list that nothing here reads or fills.
/// </summary>
public class FPD_HP : MonoBehaviour
{
	private List<GameObject> windows;
  // Use this for initialization
	void Start()
	{	}

  // Update is called once per frame
	void Update ()
	{
	}
}
