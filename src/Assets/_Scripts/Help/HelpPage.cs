/*
 * Applies the same change to every HelpElement on a help page. HideElements sets each CanvasGroup
 * alpha to zero, and OffsetElements moves each element down.
 */
using UnityEngine;

public class HelpPage : MonoBehaviour
{
    public HelpElement[] helpElements;

    public void HideElements()
    {
        for (int i = 0; i < helpElements.Length; i++)
        {
            helpElements[i].canvasGroup.alpha = 0;
        }
    }

    /// <summary>
    /// Only local y changes, by subtracting offset, so an offset of 20 moves y from 100 to 80 and
    /// leaves x and z as they were.
    /// </summary>
    public void OffsetElements(float offset)
    {
        for (int i = 0; i < helpElements.Length; i++)
        {
            helpElements[i].rectTransform.localPosition = new Vector3(helpElements[i].rectTransform.localPosition.x,
                helpElements[i].rectTransform.localPosition.y - offset, helpElements[i].rectTransform.localPosition.z);
        }
    }
}
