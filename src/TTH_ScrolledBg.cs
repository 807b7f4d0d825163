/*
 * Parallax background. Each frame, the camera's horizontal move times Speed is added to the
 * material's texture offset, wrapped modulo 1. The children are moved by the same amount scaled to
 * one texture width, so they stay aligned with the scrolling texture.
 */
using UnityEngine;

public class TTH_ScrolledBg : MonoBehaviour
{
    public GameObject[] Childs;

    public float Speed = 0.5f;

    private Vector2 mPrevCampPosition;

    private Renderer mRenderer;

    private float textureWidth = 1920;
    void Start()
    {
        mRenderer = GetComponent<MeshRenderer>();
        mRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
        mPrevCampPosition = Camera.main.transform.position;
        // Texture pixel width times 0.9375, e.g. 2048 gives 1920.
        textureWidth = mRenderer.material.mainTexture.width * 0.9375f;
    }

    void Update()
    {
        float distance = (Camera.main.transform.position.x - mPrevCampPosition.x) * Speed;
        
        mRenderer.material.mainTextureOffset = mRenderer.material.mainTextureOffset.SetX((mRenderer.material.mainTextureOffset.x + distance) % 1f);

        for (int i = 0; i < Childs.Length; i++)
        {
            var child = Childs[i];

            float pos = child.transform.localPosition.x - distance * textureWidth;
            pos %= textureWidth;

            // A child more than half a width to the left is flipped to a positive x, which wraps
            // it.
            if (pos < -0.5f*textureWidth)
            {
                pos = Mathf.Abs(pos);
            }

            child.transform.localPosition = child.transform.localPosition.SetX(pos);
        }

        mPrevCampPosition = Camera.main.transform.position;
    }
}
