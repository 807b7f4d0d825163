/*
 * Enables its Image only when no other active PopupBackground exists at the time Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PopupBackground : MonoBehaviour
{
    private void Start()
    {
        var popupsBg = FindObjectsOfType<PopupBackground>();

        GetComponent<Image>().enabled = popupsBg.Length == 1;
    }
}
