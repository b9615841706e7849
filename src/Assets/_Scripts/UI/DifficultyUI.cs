/*
 * Keeps a static instance of itself and swaps the difficulty icon texture on one renderer through
 * a MaterialPropertyBlock that it creates once and reuses.
 */
using UnityEngine;

public class DifficultyUI : MonoBehaviour
{
    public Renderer difficultyRenderer;
    public Texture[] textures;

    public static DifficultyUI instance;

    private MaterialPropertyBlock difficultyBlock;


    private void Awake()
    {
        instance = this;

        difficultyBlock = new MaterialPropertyBlock();
    }

    public void ChangeDifficultyIcon(int index)
    {
        print("SETTING DIF " + index);
        // An index at or past the texture count leaves the texture the block already holds, and
        // the block is still applied again below.
        if (index < textures.Length)
        {
            difficultyBlock.SetTexture("_MainTex", textures[index]);
        }
        difficultyRenderer.SetPropertyBlock(difficultyBlock);
    }   
}
