/*
 * Holds one grid cell: its local position, integer x and y grid coordinates, neighbor list and
 * occupancy. Init places the cell under game_root/srodek at the given local position and clears
 * isOccupied.
 */
using UnityEngine;
using System.Collections.Generic;

public class BUB2_Position : MonoBehaviour {

    public Vector3 pos;
    public int x;
    public int y;
    public List<BUB2_Position> neighbors;
    public bool isOccupied;
    public int occupiedNeighbors;

    public BUB2_Position(Vector3 _pos, int _x, int _y)
    {
        pos = _pos;
        x = _x;
        y = _y;
		isOccupied = false;
    }
    public void Init(Vector3 _pos, int _x, int _y)
    {
        this.transform.parent = GameObject.Find("game_root").transform.FindChild("srodek");
        this.transform.localPosition = _pos;

        pos = _pos;
        x = _x;
        y = _y;
		isOccupied = false;
	}



}
