/*
 * A language button: Awake labels both texts with the language code and forwards each click to
 * OnPress with that code, doing nothing if no handler is set. SetActive shows either the tick and
 * active text or the frame and passive text, never both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LanguageToggleButton : MonoBehaviour
{
	[SerializeField]
	private Image okImage;
	[SerializeField]
	private Image frameImage;
	[SerializeField]
	private Text activeText, passiveText;

	public LanguageCode myLanguage;

	public Action<LanguageCode> OnPress;

	private void Awake()
	{
		activeText.text = myLanguage.ToString();
		passiveText.text = myLanguage.ToString();
		GetComponent<Button>().onClick.AddListener(() =>
		{
			if (OnPress != null)
			{
                OnPress(myLanguage);
			}
		});
	}

	public void SetActive(bool active)
	{
		if (active)
		{
			okImage.enabled = true;
			frameImage.enabled = false;
			passiveText.enabled = false;
			activeText.enabled = true;
		}
		else
		{
			okImage.enabled = false;
			frameImage.enabled = true;
			activeText.enabled = false;
			passiveText.enabled = true;
		}
	}
}
