/*
 * Provides short glitch effects as coroutines that a caller must start. Each one changes a sprite,
 * a position, a text colour or the background pulse size for 0.1 s. BackgroundFlicker instead
 * loops until its coroutine is stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Glitch : MonoBehaviour
{
    public Sprite[] staticImages;

    public float changePositonRange;
    public float createDoubleRange;

    /// <summary>
    /// Shows a random static sprite for 0.1 s, then clears the sprite to null. staticImages needs
    /// at least one entry for the indexing to succeed.
    /// </summary>
    public IEnumerator AddMask(Image image)
    {
        int randomInt = Random.Range(0, staticImages.Length);
        image.sprite = staticImages[randomInt];
        yield return new WaitForSeconds(0.1f);
        image.sprite = null;
    }

    public IEnumerator ChangePosition(RectTransform rectTransform)
    {
        Vector3 originalPosition = rectTransform.transform.localPosition;
        // X is drawn from -range to 2×range, so a range of 10 gives a jump between -10 and 20,
        // while Y stays symmetric. The saved position is put back after 0.1 s.
        float changeAmountX = Random.Range(-changePositonRange, changePositonRange * 2);
        float changeAmountY = Random.Range(-changePositonRange, changePositonRange);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x + changeAmountX, rectTransform.localPosition.y + changeAmountY, rectTransform.localPosition.z);
        yield return new WaitForSeconds(0.1f);
        rectTransform.localPosition = originalPosition;
    }

    public IEnumerator CreateDouble(Text text, RectTransform dupTransform)
    {
        // Makes the text opaque black for 0.1 s and then fully transparent. The duplicate moves by
        // only a tenth of the drawn amount and is not moved back, so repeated calls add up.
        text.color = new Color32(0, 0, 0, 255);
        float changeAmountX = Random.Range(-createDoubleRange, createDoubleRange);
        float changeAmountY = Random.Range(-createDoubleRange, createDoubleRange);
        dupTransform.localPosition = new Vector3(dupTransform.localPosition.x + changeAmountX * 0.1f, dupTransform.localPosition.y + changeAmountY * 0.1f, dupTransform.localPosition.z);
        yield return new WaitForSeconds(0.1f);
        text.color = new Color32(0, 0, 0, 0);
    }

    /// <summary>
    /// Half the time it dims alpha to between 0.5 and 1 for 0.1 s, then restores 1 and waits up to
    /// 2 s. The loop has no exit, so the caller must stop it.
    /// </summary>
    public IEnumerator BackgroundFlicker(CanvasGroup canvas)
    {
        while (true)
        {
            if (Random.value > 0.5f)
            {
                canvas.alpha = 1f - (Random.value * 0.5f);
            }
            float randomWait = Random.Range(0f, 2f);
            yield return new WaitForSeconds(0.1f);
            canvas.alpha = 1;
            yield return new WaitForSeconds(randomWait);
        }
    }

    /// <summary>
    /// Raises the pulse size to 0.5 for 0.1 s, then sets it to 0.05 rather than restoring the size
    /// it had before.
    /// </summary>
    public IEnumerator GlitchBackground(BackgroundAnimation backgroundAnimation)
    {
        backgroundAnimation.size = 0.5f;
        yield return new WaitForSeconds(0.1f);
        backgroundAnimation.size = 0.05f;
    }
}
