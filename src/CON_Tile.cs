/*
 * Holds one grid cell's state: its x and y, occupying animal, object name and colour, plus its
 * "line" and "empty" child objects found on wake.
 */
using DG.Tweening;
using UnityEngine;

public class CON_Tile : MonoBehaviour {

    public CON_Animal currentAnimal;
    public GameObject line;
    public GameObject empty;

    public string currentObject = "none";
    public Color currentColor = Color.white;

    public int x;
    public int y;

    void Awake () {
        line = transform.FindChild ("line").gameObject;
        empty = transform.FindChild ("empty").gameObject;
    }
}
