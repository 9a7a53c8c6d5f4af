/*
 * A single screen vignette that fades in and out. Show and Hide set the target alpha and speed on
 * the most recently awakened instance, and calls made before any Awake are ignored. Each frame,
 * Update moves the image alpha toward the target by speed times deltaTime. Once it is fully
 * hidden, Update deactivates the object, and only Show turns it on again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Screen-edge shade: Show and Hide fade it in or out at the given speed (alpha per second).
	/// </summary>
	public class GUIVignette : MonoBehaviour
	{
		public static GUIVignette Instance;

		[SerializeField] private Image image;

		private float target;
		private float speed = 1f;

		private void Awake()
		{
			Instance = this;
			SetAlpha(0f);
		}

		public static void Show(float _speed)
		{
			Fade(1f, _speed);
		}

		public static void Hide(float _speed)
		{
			Fade(0f, _speed);
		}

		private static void Fade(float _target, float _speed)
		{
			if (Instance == null)
				return;
			Instance.target = _target;
			Instance.speed = _speed;
			if (_target > 0f)
				Instance.gameObject.SetActive(true);
		}

		private void Update()
		{
			if (image == null)
				return;
			// At speed 2, going from 0 to 1 takes half a second.
			float alpha = Mathf.MoveTowards(image.color.a, target, speed * Time.deltaTime);
			SetAlpha(alpha);
			if (alpha <= 0f && target <= 0f)
				gameObject.SetActive(false);
		}

		private void SetAlpha(float _alpha)
		{
			if (image == null)
				return;
			var color = image.color;
			color.a = _alpha;
			image.color = color;
		}
	}
}
