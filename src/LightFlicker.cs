using UnityEngine;

/* This class is used the flicker
 *  the lights in Sworn Jötuns minigame.
 */
public class LightFlicker : MonoBehaviour
{
    public bool flicker = true;
    public float flickerIntensity = 0.5f;

    private float baseIntensity;
    private Light lightComp;

    /*Initializes the variables needed in the update..
    */
    void Awake()
    {
        lightComp = gameObject.GetComponent<Light>();
        // Captured once, so later changes to the light's intensity from elsewhere are overwritten
        // by the flicker.
        baseIntensity = lightComp.intensity;
    }

    /*Calculates the intensity of the light.
    */
    void Update()
    {
        if (flicker == true)
        {           
            // A random x sample each frame makes the noise jump instead of drifting smoothly over
            // time.
            float noise = Mathf.PerlinNoise(UnityEngine.Random.Range(0f, 1000f), Time.time);
            // Intensity stays between baseIntensity - flickerIntensity and baseIntensity; with 1
            // and 0.5 it falls in 0.5 to 1.
            lightComp.intensity = Mathf.Lerp(baseIntensity - flickerIntensity, baseIntensity, noise);
        }
    }
}
