/*
 * Completes when a specific button is pressed. Begin takes the first button found under the
 * owner's UI targets, lets the camera pass input to it and listens for its click; End removes the
 * listener and the camera permission.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// Срабатывает при клике по UI элементу
/// </summary>
public class TutorialConditionClickUI : TutorialCondition
{
    public const string Name = "Conditions/UIClicked";
	public const string Description = "Срабатывает при нажатии на определенный объект";

	private Button UIElement;

	protected override void Begin()
	{
		foreach (var go in Owner.UITargets)
		{
            // The search stops at the first UI target with a button among its children.
            UIElement = go.GetComponentInChildren<Button>();
            if (UIElement != null)
			{
				break;
			}
		}
		if (UIElement == null)
		{
			Debug.LogError("Can't find a button!");
			// Without a button the step neither listens nor completes.
			return;
        }

		GameCamera.Allow(this,GameCamera.Restrictions.None,null,UIElement.gameObject);
		UIElement.onClick.AddListener(UIClicked);
	}

	protected override void End()
	{
		if (UIElement != null)
		{
			UIElement.onClick.RemoveListener(UIClicked);
			UIElement = null;
		}
		GameCamera.Disallow(this);
	}

	void UIClicked()
	{
		Complete();
	}
}
