/*
 * Fills a TextMesh with a translated string when enabled or when the translation changes, and can
 * shrink the font until the rendered text fits inside a BoxCollider2D. SetText fetches the
 * translation and, when custom best fit is on, calls RecalculateBestFit. That method caches the
 * last fitted text so it can skip repeat work. Changing the maximum font size or toggling best fit
 * forces a refit.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
[DisallowMultipleComponent]
public class TranslateTextMesh : MonoBehaviour
{

    [Translation]
    public string group;
    [Translation("group")]
    public string entry;
    public TextMesh rankText;
    public BoxCollider2D textBounds;

    [SerializeField, HideInInspector]
    private bool mCustomBestFit = false;

    [SerializeField, HideInInspector]
    private int mMaxFontSize = 25;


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
            // Enabling best fit without an assigned collider takes one from this GameObject.
            if (value && textBounds == null)
            {
                textBounds = GetComponent<BoxCollider2D>();
            }

            mCustomBestFit = value;
            RecalculateBestFit(true);
        }
    }

    private string mOldText;

    public void OnEnable()
    {
        SetText();
    }

    private void SetText()
    {
        rankText = GetComponent<TextMesh>();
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
        // A missing group or entry gives a visible placeholder instead of a lookup.
        if (string.IsNullOrEmpty(this.group) || string.IsNullOrEmpty(this.entry))
        {
            return "## NO_TEXT ##";
        }
        return TranslationManager.Instance.GetTranslation(this.group, this.entry);
    }

    public void RecalculateBestFit(bool forced = false)
    {

        if (mOldText != rankText.text || forced)
        {
            int fontSize = mMaxFontSize;
            // Steps down from the maximum one size at a time. For example, with a maximum of 25
            // and a fit at 20, it tries 25, 24 and so on down to 20. The loop stops after size 2
            // at the lowest.
            do
            {
                rankText.fontSize = Mathf.Max(1, fontSize);

                fontSize--;
            } while (!FitCollider() && fontSize > 1);

            mOldText = rankText.text;
        }
    }

    #region Best Fit

    private bool FitCollider()
    {
        // Without bounds to fit, any size counts as fitting, so the maximum size is kept.
        if (textBounds == null)
        {
            return true;
        }
        Bounds tb = rankText.GetComponent<MeshRenderer>().bounds;
        Bounds cb = textBounds.bounds;

        return cb.Contains(tb.min) && cb.Contains(tb.max);
    }

    #endregion

}
