/*
 * Shrinks a UI Text's font size until its wrapped lines fit the rect's height, and turns off
 * Unity's built-in best fit to do this. Fitting runs on enable, when text is set through SetText,
 * and when the maximum size changes. It is skipped if the text equals the last fitted text, unless
 * the call is forced.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
[ExecuteInEditMode()]
public class CustomBestFit : MonoBehaviour {

	[HideInInspector]
	[SerializeField]
	private int mMaxFontSize = 25;

	public Text text;
	public int MaxFontSize { get { return mMaxFontSize; } 
		set {
			mMaxFontSize = value;
			this.RecalculateBestFit(true);
		} }

	private string mOldText;

	public void OnEnable() {
		SetText();
	}

	void EnsureTextComponent() {
		if (this.text == null) {
			this.text = GetComponent<Text>();
			this.text.resizeTextForBestFit = false;
			this.text.horizontalOverflow = HorizontalWrapMode.Wrap;
			this.text.verticalOverflow = VerticalWrapMode.Overflow;
		}
	}

	void SetText() {
		EnsureTextComponent();
		RecalculateBestFit(false);
	}

	internal void SetText(string txt) {
		EnsureTextComponent();
		this.text.text = txt;
		RecalculateBestFit(false);
	}


	public void RecalculateBestFit(bool forced = false) {


		if (this.mOldText != this.text.text || forced) {
			
			float fontScale = 1.0f;
			int fontSize = this.mMaxFontSize;
			int numLines = 1;
			
			var generator = this.text.cachedTextGenerator;
			
			do {
				
				// Each pass lowers the scale by 0.05, so a maximum of 25 tries 25, 24, 22, 21, 20
				// and so on, and the loop stops once the size reaches 1.
				this.text.fontSize = Mathf.Max(1, Mathf.RoundToInt(fontScale * fontSize));
				
				generator.Populate(this.text.text, this.text.GetGenerationSettings(this.text.rectTransform.sizeDelta));
				
				
				numLines = generator.lineCount;
				
				fontScale -= 0.05f;
				
				if (this.text.fontSize <= 1) {
					break;
				}
				
			}
			while (numLines * (this.text.fontSize + this.text.lineSpacing) > this.text.rectTransform.sizeDelta.y);
			
			this.mOldText = this.text.text;
		}
	}
}
