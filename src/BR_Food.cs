/*
 * Keeps a per-food counter shown by the TextMesh on the first child, drawn on Foreground at order
 * 22; InitData resets counter, label and scales.
 */
using UnityEngine;

public class BR_Food : MonoBehaviour
{
    public int foodId;
    internal int count;

    /// <summary>
    /// Sets the same label state as InitData, before any reset.
    /// </summary>
    void Start()
    {
        transform.GetChild(0).transform.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
        transform.GetChild(0).transform.GetComponent<MeshRenderer>().sortingOrder = 22;
        transform.GetChild(0).transform.GetComponent<TextMesh>().text = "0";
    }

    internal void InitData()
    {
        count = 0;
        transform.GetChild(0).transform.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
        transform.GetChild(0).transform.GetComponent<MeshRenderer>().sortingOrder = 22;
        transform.GetChild(0).transform.GetComponent<TextMesh>().text = "0";
        this.transform.localScale = Vector3.one;
        this.transform.GetChild(0).localScale = Vector3.one;
    }

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
        }
    }

    /// <summary>
    /// Lowers the count and rewrites the label, e.g. 3 shows "2".
    /// </summary>
    internal void RemoveFromCount()
    {
        count--;
        transform.GetChild(0).GetComponent<TextMesh>().text = count.ToString();
    }
}
