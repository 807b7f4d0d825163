/*
 * Hides each game button under the "games" child that is inactive at the current UTC time, and
 * hides this whole month when no button stays active.
 */
using System.Linq;
using Satsuma;
using UnityEngine;

public class AdditionalGameMonth : MonoBehaviour
{
    public void Start()
    {
        int activeButtonCount = 0;

        GameObject gamesObject = UnityQuery.GameObjects.GetChildren(gameObject).FirstOrDefault(child => child.name == "games");
        if (gamesObject != null)
        {
            // Uses the device clock, not PlayerManager's internet time.
            System.DateTime time = System.DateTime.UtcNow;
            foreach (AdditionalGameButton button in gamesObject.GetComponentsInChildren<AdditionalGameButton>())
            {
                // GameData is filled in each button's Awake, which runs before this Start.
                if (button.GameData.IsActive(time))
                {
                    activeButtonCount += 1;
                }
                else
                {
                    button.gameObject.SetActive(false);
                }
            }
        }

        // This is also true when there is no "games" child.
        if (activeButtonCount == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
