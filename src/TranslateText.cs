/*
 * Keeps a UI Text showing the translation for a group/entry pair, refreshing it on enable and
 * whenever TranslationChanged is called. With custom best fit on, it shrinks the font from
 * MaxFontSize in 5% steps until the generated lines fit the rect height. It remembers the last
 * fitted text so unchanged text is not refitted.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]
public class TranslateText : MonoBehaviour
{
    [Translation]
    public string group;
    [Translation("group")]
    public string entry;

    public Text rankText;

    [SerializeField, HideInInspector]
    bool mCustomBestFit = false;

    public int MaxFontSize
    {
        get
        {
            return mMaxFontSize;
        }
        set
        {
            mMaxFontSize = value;
            RecalculateBestFit(true);
        }
    }

    public bool UseCustomBestFit
    {
        get
        {
            return mCustomBestFit;
        }
        set
        {
            mCustomBestFit = value;

            // Turns off Unity's own best fit and fixes the overflow modes, so only the custom loop
            // decides the font size.
            if (value)
            {
                Text text = GetComponent<Text>();
                text.resizeTextForBestFit = false;
                text.horizontalOverflow = HorizontalWrapMode.Overflow;
                text.verticalOverflow = VerticalWrapMode.Truncate;
            }
            RecalculateBestFit(true);
        }

    }
    [SerializeField, HideInInspector]
    int mMaxFontSize = 25;
    string mOldText;

    public void OnEnable()
    {
        SetText();
    }

    void SetText()
    {
		// RecalculateBestFit reads rankText, and this is where it is taken from the component.
		rankText = GetComponent<Text>();
        rankText.text = GetTranslation();
        if (mCustomBestFit)
        {
            RecalculateBestFit(false);
        }
    }

    public void TranslationChanged()
    {
        SetText();
    }

    public string GetTranslationToAnimate()
    {
        return GetTranslation();
    }

    protected virtual string GetTranslation()
    {
        // If either key is empty, a placeholder is shown instead of doing a lookup.
        if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(entry))
            return "## NO_TEXT ##";
        return TranslationManager.Instance.GetTranslation(group, entry);
    }

    public void RecalculateBestFit(bool forced = false)
    {
        // Fitting is skipped when the text is unchanged, unless forced; the property setters force
        // it because they change the size or mode without changing the text.
        if (mOldText != rankText.text || forced)
        {
            float fontScaleMult = 1f;
            int newFontSize = mMaxFontSize;
            int newNumberLines = 1;
            TextGenerator tg = rankText.cachedTextGenerator;
            TextGenerationSettings settings;
            // The loop continues while the line count times (fontSize + lineSpacing) exceeds
            // sizeDelta.y and the size is still above 1. For example, 2 lines at size 24 with a
            // spacing of 1 need 50, which is more than a rect 40 high, so the font shrinks again.
            do
            {
                // With a maximum of 25 the passes try 25, 24 (23.75 rounded), 22 (22.5 rounded to
                // even), and so on. Max keeps the size at 1 or more once the multiplier nears
                // zero.
                rankText.fontSize = Mathf.Max(1, Mathf.RoundToInt(fontScaleMult * newFontSize));
                settings = rankText.GetGenerationSettings(rankText.rectTransform.sizeDelta);
                // Lines past the rect are still generated, so lineCount reflects the whole text.
                settings.generateOutOfBounds = true;
                tg.Populate(rankText.text, settings);
                newNumberLines = tg.lineCount;
                fontScaleMult -= 0.05f;
            } while ((rankText.fontSize > 1) &&
                (newNumberLines * (rankText.fontSize + rankText.lineSpacing) > rankText.rectTransform.sizeDelta.y));
            mOldText = rankText.text;
        }
    }
}
