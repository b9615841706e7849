/*
 * Spins a hologram about its Y axis and makes its tint flicker. Every randomizeTime seconds it
 * picks a grey target color with alpha between 0.05 and 0.25. Each frame it eases the current
 * color toward that target and applies it through a MaterialPropertyBlock.
 */
using UnityEngine;

public class HologramAnimation : MonoBehaviour
{
    public float speed;
    public Renderer hologramRenderer;

    MaterialPropertyBlock hologramBlock;
    Color currentColor;
    Color targetColor;

    float timer;

    public bool rotate = true;
    public float randomizeTime = 0.25f;

    // Start is called before the first frame update
    void Start()
    {
        hologramBlock = new MaterialPropertyBlock();
        hologramRenderer.GetPropertyBlock(hologramBlock);
        currentColor = hologramRenderer.material.GetColor("_TintColor");
    }

    // Update is called once per frame
    void Update()
    {
        if (rotate)
        {
            transform.Rotate(0, Time.deltaTime * speed, 0);
        }

        timer += Time.deltaTime;
        // Lerping by deltaTime * 10 closes about a sixth of the remaining gap per frame at 60 fps.
        currentColor = Color.Lerp(currentColor, targetColor, Time.deltaTime * 10);
        hologramBlock.SetColor("_TintColor", currentColor);
        hologramRenderer.SetPropertyBlock(hologramBlock);
        if (timer > randomizeTime)
        {
            if (rotate)
            {
                // An extra turn worth ten frames of rotation at each retarget makes the spin
                // jitter.
                transform.Rotate(0, Time.deltaTime * speed * 10, 0);
            }
            targetColor = new Color(.4f, .4f, .4f, Random.value * 0.2f + 0.05f);
            timer = 0;
        }
    }
}
