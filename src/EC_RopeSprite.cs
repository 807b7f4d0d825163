/*
 * Tiles the rope texture along its length so it repeats with the rope's stretch instead of
 * stretching.
 */
using UnityEngine;
using GamePackForCasual;
public class EC_RopeSprite : SpriteScroller
{
    private SpriteRenderer rendererRope;
    private GameObject rope;
    void Start()
    {
        rope = GameObject.Find("rope");
        rendererRope = GetComponent<SpriteRenderer>();
        Vector2 tileInWorldSpace = new Vector2();
        SpriteScroller.SetupSpriteRender(rendererRope, ref tileInWorldSpace);
    }
    void Update()
    {
        // Read every frame: a rope y of 0.01 gives a tiling of 10, and 1.5 gives 1500.
        rendererRope.material.SetTextureScale("_MainTex", new Vector2(1, rope.transform.localScale.y * 1000));//1000 is max value for x
    }
}
