/*
 * Shows a random tip from a translation group and, when allowed, swaps it on click with a slide
 * animation. A tip qualifies if its metadata mentions "All" or the current platform name and it is
 * not the tip already shown. The first ';' field of the metadata names the icon sprite.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TipsRotator : MonoBehaviour, IPointerClickHandler
{
	[Translation]
	public string tipsGroup;

	public Sprite[] icons;

	public Image targetIcon;

	public TranslateText targetText;

	public bool allowUserChange = false;

	public Vector3 animationOffset;

	Tween changeAnim;

	string curKey;

	public void OnEnable()
	{
		RandomizeTip();
	}

	void RandomizeTip()
	{
		string platformName = Application.platform.ToString();

		Translation.TranslationGroup group = TranslationManager.Instance.GetTranslationGroup( tipsGroup );
		string key = group.metadata.Keys.Where( k =>
		{
			if ( k == curKey ) 
				return false;

			string md = group.metadata[k];
			return md.Contains( "All" ) || md.Contains( platformName );

		} ).RandomElement();

		if ( key != null )
		{
			curKey = key;

			string img = group.metadata[key].Split( ';' )[0];
			Sprite[] sprites = icons;
			for ( int i = 0; i < sprites.Length; i++ )
			{
				Sprite sp = sprites[i];
				if ( sp.name == img )
				{
					targetIcon.sprite = sp;
					break;
				}
			}

			targetText.group = tipsGroup;
			targetText.entry = key;
			targetText.TranslationChanged();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if ( allowUserChange )
		{
			if ( changeAnim == null )
			{
				// The tween is built once and kept alive; when it finishes moving out, a new tip
				// is chosen and the same tween plays back to the start position.
				changeAnim = transform.DOLocalMove( transform.localPosition + animationOffset, 0.5f ).SetAutoKill(false).OnComplete( () =>
				{
					RandomizeTip();
					changeAnim.PlayBackwards();
				} );
			}
			else if ( !changeAnim.IsPlaying() )
			{
				changeAnim.Restart( true );
			}
		}
	}
}
