/*
 * Plays a one-shot line effect: a coroutine hides the line, waits for an optional delay, sets both
 * endpoints, fades color and width along curves over animationLength seconds, then destroys its
 * own GameObject.
 */
using UnityEngine;
using System.Collections;

public class LineRendererAnimator : MonoBehaviour
{
    public LineRenderer lineRenderer;

    public float animationLength = 1f;
    public Color tintColor;
    public Gradient colorOverTime;
    public AnimationCurve widthOverTime;

    public bool testMode;

    void Start()
    {
        if (testMode)
        {
            // Test mode draws a 10-unit line along the object's forward direction after a
            // one-second delay.
            PlayAnimation(transform.position, transform.position + transform.forward * 10f, 1);
        }
    }

    public void Initialize()
    {
        // Zero width and clear colors keep the line invisible while the delay runs.
        lineRenderer.SetWidth(0, 0);
        lineRenderer.SetColors(Color.clear, Color.clear);
    }

    public void PlayAnimation(Vector3 startPosition, Vector3 endPosition, float delay = 0)
    {
        StartCoroutine(AnimationRoutine(startPosition, endPosition, delay));
    }

    public IEnumerator AnimationRoutine(Vector3 startPosition, Vector3 endPosition, float delay = 0)
    {
        Initialize();

        transform.position = startPosition;

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, endPosition);

        // Writes back a tiny positive length so the division below never divides by zero.
        if (animationLength <= 0)
        {
            animationLength = 0.001f;
        }

        float timer = 0;

        // timer runs from 0 to 1, e.g. animationLength 2 at 60 fps adds about 0.0083 per frame,
        // about 120 frames.
        while (timer < 1)
        {
            lineRenderer.SetColors(colorOverTime.Evaluate(timer) * tintColor, colorOverTime.Evaluate(timer) * tintColor);
            lineRenderer.SetWidth(widthOverTime.Evaluate(timer), widthOverTime.Evaluate(timer));

            timer += Time.deltaTime / animationLength;

            yield return null;
        }

        yield return null;

        Destroy(this.gameObject);
    }
}
