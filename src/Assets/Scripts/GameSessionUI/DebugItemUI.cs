/*
 * Shows one item in a debug list box. FillBox activates the box, fills its name and description
 * through DebugUIManager, clears the selection tint and enables the button. ClearBox empties the
 * texts, disables the button and hides the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugItemUI : MonoBehaviour
{
    public int itemIndex;
    public int playerIndex;
    public Image selectedImage;
    public Button itemButton;
    public Text nameText;
    public Text descriptionText;

    public void FillBox(Item item)
    {
        gameObject.SetActive(true);
        nameText.text = DebugUIManager.instance.ItemToName(item);
        descriptionText.text = DebugUIManager.instance.ItemToDescription(item);
        selectedImage.color = Color.clear;
        itemButton.interactable = true;
    }

    public void ClearBox()
    {
        nameText.text = string.Empty;
        descriptionText.text = string.Empty;
        itemButton.interactable = false;
        gameObject.SetActive(false);
    }
}
