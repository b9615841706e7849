/*
 * Shows or hides the loading screen by setting its CanvasGroup alpha to 1 or 0, and replaces its
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen instance;

	public CanvasGroup canvasGroup;
	public Text text;

	void Awake()
	{
		instance = this;
	}

	public void Show()
	{
		canvasGroup.alpha = 1f;
	}

	public void Hide()
	{
		canvasGroup.alpha = 0f;
	}

	public void ChangeText(string newText)
	{
		text.text = newText;
	}
}
