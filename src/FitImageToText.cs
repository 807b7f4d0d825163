/*
 * Resizes this RectTransform, also in edit mode, so it wraps SourceText plus Padding, with an
 * optional minimum size. Start records the text's rect. Update recalculates whenever the current
 * rect differs from that record.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

[ExecuteInEditMode]
public class FitImageToText : MonoBehaviour 
{
    public Text SourceText;
    public RectOffset Padding;
    public Vector2 MinSize;

    private Rect oldTextRect;
     
	void Start () 
    {
	    if (SourceText)
	    {
	        oldTextRect = SourceText.rectTransform.rect;
	    }
	}
	
	void Update () 
    {

        if (oldTextRect != SourceText.rectTransform.rect)
        {
            RecalculateSize();
        }
	}

    private void RecalculateSize()
    {
        // Forces the canvases to update so the text rect reflects the current layout before it is
        // measured.
        Canvas.ForceUpdateCanvases();
        var rect = GetComponent<RectTransform>();

        var size = new Vector2(SourceText.rectTransform.rect.size.x + Padding.horizontal, SourceText.rectTransform.rect.size.y + Padding.vertical);
        // A MinSize component of zero or less means no minimum on that axis.
        if (MinSize.x > 0)
            size.x = Mathf.Max(MinSize.x, size.x);

        if (MinSize.y > 0)
            size.y = Mathf.Max(MinSize.y, size.y);
        
        rect.SetSize(size);
        // Shifts the text to the centre of the padded area. For example, left 10 and right 4 move
        // it 3 units right.
        SourceText.transform.localPosition = new Vector2((Padding.left - Padding.right) * 0.5f, (Padding.bottom - Padding.top) * 0.5f);
    }
}
