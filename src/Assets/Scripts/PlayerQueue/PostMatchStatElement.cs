/*
 * Fades its canvas group in to full opacity. The timer grows by animationSpeed per second, and
 * each frame alpha rises by at most the accumulated timer, so each step is larger than the last.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PostMatchStatElement : MonoBehaviour {
    public RectTransform rectTransform;
    public CanvasGroup canvas;
    public Text header;
    public Text value;

    public IEnumerator SlideIn(float animationSpeed, AnimationCurve curve, float offset) {
        float timer = 0.0f;
        while (timer < 1.0f) {
            timer += Time.deltaTime * animationSpeed;
            canvas.alpha = Mathf.MoveTowards(canvas.alpha, 1.0f, timer);
            yield return null;
        }
    }
}
