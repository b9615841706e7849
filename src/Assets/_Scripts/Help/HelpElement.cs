/*
 * Pairs one help item's RectTransform and CanvasGroup so that HelpPage can move and hide it.
 */
using UnityEngine;

public class HelpElement : MonoBehaviour
{
    public RectTransform rectTransform;
    public CanvasGroup canvasGroup;
}
