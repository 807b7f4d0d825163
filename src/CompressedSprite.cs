/*
 * Builds a sprite in Awake from the image bytes of a text asset, unless the renderer already has a
 * sprite. The bytes are decoded into a new texture, and the sprite uses the configured wrap mode,
 * pivot, pixels per unit and mesh type. On destroy the sprite reference is cleared, and unused
 * assets are unloaded only when that is requested.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]

public class CompressedSprite : MonoBehaviour {

	private SpriteRenderer mSpriteRenderer;
	
	internal SpriteRenderer SpriteRender {
		get { 
			if (mSpriteRenderer == null) {
				this.mSpriteRenderer = this.GetComponent<SpriteRenderer>();
			}
			return mSpriteRenderer; 
		}
	}
	
	
	public TextAsset ImageFile;
	public TextureWrapMode WrapMode = TextureWrapMode.Clamp;
	public Vector2 Pivot = new Vector2(.5f, .5f);
	public float PixelPerUnits = 1f;
	
	public SpriteMeshType MeshType;

	TextureFormat defaultTextureFormat = TextureFormat.RGB24;

	void Awake() {
		this.mSpriteRenderer = this.GetComponent<SpriteRenderer>();
		LoadImage(); 
	}
	
	public bool LoadImage() {
		if (this.SpriteRender.sprite == null) {
			// The 2x2 size is temporary, because LoadImage resizes the texture to the decoded
			// image.
			Texture2D _texture = new Texture2D(2, 2, defaultTextureFormat, false);
			_texture.LoadImage(this.ImageFile.bytes);
			_texture.wrapMode = this.WrapMode;
			this.mSpriteRenderer.sprite = Sprite.Create(_texture, new Rect(0f, 0f, (float)_texture.width, (float)_texture.height), this.Pivot, this.PixelPerUnits, 0, MeshType);
			_texture = null;
			return true;
		}
		else {
			
			return false;
		}
	}
	
	public void OnDestroy() {
		UnloadImage(false);
	}
	
	public void UnloadImage(bool callUnloadAssets) {
		this.SpriteRender.sprite = null;
		
		if (callUnloadAssets) {
			Resources.UnloadUnusedAssets();
		}
	}
}
