/*
 * Plays a flipbook animation from a grid of frames on one texture. Each frame it shifts the main
 * texture's offset to one cell and sets the scale to that cell's size, so only that cell shows.
 */
using UnityEngine;

[AddComponentMenu("Custom/Animated Sprite Sheet Mobile")]
public class AnimatedSpriteSheetMobile : MonoBehaviour
{
    Material mat;

    public int uvAnimationTileX = 2;
    public int uvAnimationTileY = 2;
    public float framesPerSecond = 10.0f;
    Vector2 size;

    // Use this for initialization
    void Start()
    {
        size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // The frame number comes from total elapsed time rather than a per-frame counter, so a
        // dropped frame skips a cell instead of slowing the animation.
        int index = (int)(Time.time * framesPerSecond);

        // Repeat when exhausting all cells

        index %= uvAnimationTileX * uvAnimationTileY;

        int uIndex = index % uvAnimationTileX;
        int vIndex = index / uvAnimationTileX;

        // Cells run left to right from the top row down. In a 2x2 grid, index 2 gives uIndex 0,
        // vIndex 1 and offset (0, 0), which is the bottom-left cell.
        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);

        mat.SetTextureOffset("_MainTex", offset);

        mat.SetTextureScale("_MainTex", size);
    }
}
