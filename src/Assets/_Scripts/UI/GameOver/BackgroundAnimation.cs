/*
 * Pulses the scale of each background layer every frame, and fades the background and its layers
 * out or snaps them back to full alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Iris.Subroutines;

public class BackgroundAnimation : MonoBehaviour
{
    public RectTransform[] layers;
    public RectTransform background;
    public float amplitude;
    public float offset;
    public float speed;
    public float size;

    private float floatAmount;
    private float timer;
    private float sinScale;

    private void Update()
    {
        timer += Time.deltaTime;
        for (int i = 0; i < layers.Length; i++)
        {
            // Each layer's phase is shifted by offset times its index, so the layers pulse out of
            // step. Scale swings between amplitude - size and amplitude + size, so amplitude 1 and
            // size 0.05 give 0.95 to 1.05.
            sinScale = amplitude + Mathf.Sin(timer * speed + offset * i) * size;
            layers[i].localScale = new Vector3(sinScale, sinScale, sinScale);
        }
    }

    /// <summary>
    /// The background fade is started without being waited on, so it runs alongside the layer
    /// fades. The layers finish one after another, with a random gap of 0 to 0.15 s between them.
    /// </summary>
    public IEnumerator HideBackground()
    {
        StartCoroutine(FadeTo(background.GetComponent<CanvasGroup>(), 0, 0.3f));
        for (int i = 0; i < layers.Length; i++)
        {
            yield return StartCoroutine(FadeTo(layers[i].GetComponent<CanvasGroup>(), 0, 0.2f));
            yield return new WaitForSeconds(Random.Range(0f, 0.15f));
        }
    }

    public void ShowBackground()
    {
        background.GetComponent<CanvasGroup>().alpha = 1;
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i].GetComponent<CanvasGroup>().alpha = 1;
        }
    }

    /// <summary>
    /// Lerps from the starting alpha over fadeLength seconds on its own local timer, then sets the
    /// exact target in case the last frame stopped short of it.
    /// </summary>
    IEnumerator FadeTo(CanvasGroup group, float targetAlpha, float fadeLength)
    {
        float timer = 0;
        float originalAlpha = group.alpha;

        while (timer <= fadeLength)
        {
            group.alpha = Mathf.Lerp(originalAlpha, targetAlpha, timer / fadeLength);
            timer += Time.deltaTime;
            yield return null;
        }
        group.alpha = targetAlpha;
    }

}
