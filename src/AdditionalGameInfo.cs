/*
 * Holds the name of the scene an additional game loads.
 */
using UnityEngine;

public class AdditionalGameInfo : MonoBehaviour
{
    public string sceneToLoad;
}
