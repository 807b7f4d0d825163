using UnityEngine;
using UnityEngine.UI;

public class PromoCodeInput : MonoBehaviour
{
	public InputField input;
	public Button submitButton;
    public GameObject redeemOverlay;
    public Text messagePlace;

    /// <summary>
    /// Init
    /// </summary>
    public void Start()
    {

        // Filtering is done by ValidateCharInput, so built-in validation is turned off.
        input.characterValidation = InputField.CharacterValidation.None;
        input.onValidateInput += (text, charIndex, addedChar) => ValidateCharInput(addedChar);
        
        input.onValueChanged.AddListener((text) => InputChanged(text));
        submitButton.interactable = false;
	}


    /// <summary>
    /// Redeem code
    /// </summary>
	public void RedeemCode()
	{
        ClearMessage();
        StartCoroutine(RedeemCodeCouroutine());
	}


    /// <summary>
    /// Redeem code and apply gold reward.
    /// </summary>
    /// <remarks>
    /// We need this as coroutine, with network unavailable request is sent async.
    /// So RedeemPromoCode never returns error. Error is displayed after next loaded scene.
    /// </remarks>
    System.Collections.IEnumerator RedeemCodeCouroutine()
    {
        redeemOverlay.SetActive(true);

        // -1 means no reply yet, 0 means an invalid code, and a positive value is the gold won.
        int rewardGold = -1;

        var request = ServerSDK.PromoCodes.RedeemPromoCode(input.text, response =>
            {
                if (response.IsValid)
                {
                    rewardGold = response.gold;
                }
                else
                {
                    rewardGold = 0;
                }
            });

        if (request == null)
        {
            // A null request means the network is unavailable; the short wait keeps the overlay
            // visible before the result shows.
            yield return new WaitForSeconds(1f);
        }

        // The loop ends only when the callback runs; with no reply the overlay stays up.
        while (rewardGold < 0)
        {
            yield return null;
        }

        if (rewardGold > 0)
        {
            messagePlace.text = TranslationManager.Instance.GetTranslationFormat("shop", "gold_add", rewardGold);
            PlayerManager.Instance.AddGold(rewardGold);
            input.text = string.Empty;

            // Track
            GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("Promo codes")
                .SetEventAction("Redeem")
                .SetEventLabel(rewardGold.ToString())
                .SetEventValue(rewardGold)
                );
        }
        else
        {
            messagePlace.text = TranslationManager.Instance.GetTranslation("shop", "invalid_code");
            Debug.LogError("Invalid promo code!");
        }

        // The message clears after 2 seconds; OnDisable cancels this and clears it at once.
        Invoke("ClearMessage", 2f);

        redeemOverlay.SetActive(false);
    }


    /// <summary>
    /// On disable
    /// </summary>
    public void OnDisable()
    {
        CancelInvoke();
        ClearMessage();
    }


    /// <summary>
    /// Clear code redemption message
    /// </summary>
    void ClearMessage()
    {
        messagePlace.text = string.Empty;
    }

    // Input changed
    private void InputChanged(string input)
    {
        // Submit is enabled at 8 characters or more.
        submitButton.interactable = input.Length >= 8;
    }

    // Validation of character
    private char ValidateCharInput(char validateChar)
    {
        // Only ASCII letters and digits and '-' are allowed; returning '\0' makes InputField drop
        // the character.
        if ((char.IsLetterOrDigit(validateChar) && validateChar < 128) || validateChar == '-')
        {
            return validateChar;
        }
        //We didn't get any valid input, return empty character
        return '\0';
    }
}
