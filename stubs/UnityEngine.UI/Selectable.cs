// Stand-in for UnityEngine.UI's controls (Unity is not on this machine): Selectable, Button, InputField and ScrollRect.
// They keep what the code sets and raise their events when their value changes or when clicked (no input module drives
// dragging or scrolling here, so a ScrollRect only holds its onValueChanged listeners).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		protected Selectable() { }

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null); } }
		/// <summary>
		/// Only stored: no colour tint, sprite swap or animation is ever applied here, whereas
		/// Unity changes the target graphic as the control's state changes.
		/// </summary>
		public Transition transition { get; set; } = Transition.ColorTint;
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		protected bool isPointerInside { get; private set; }
		protected bool isPointerDown { get; private set; }
		protected bool hasSelection { get; private set; }

		/// <summary>
		/// Only the control's own flag counts here; Unity also returns false when an enclosing
		/// CanvasGroup has interactable turned off.
		/// </summary>
		public virtual bool IsInteractable() => m_Interactable;

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}
		public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button() { }

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A left click runs the listeners when the button is active and interactable.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class InputField : Selectable, ISubmitHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] Text m_TextComponent;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[NonSerialized] bool m_Focused;

		protected InputField() { }

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public ContentType contentType { get; set; }
		public Graphic placeholder { get; set; }
		public bool readOnly { get; set; }

		// Setting the text cuts it to characterLimit, shows it in the text component and raises onValueChanged when it changed.
		public string text
		{
			get { return m_Text; }
			set
			{
				// Unlike Unity, the value is not filtered by contentType or line type here. For
				// example, "12a" is kept whole in an IntegerNumber field and a newline stays in a
				// single-line field, where Unity drops the characters that do not fit. Only the
				// length cut below applies.
				string v = value ?? "";
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text) return;
				m_Text = v;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}

		public void ActivateInputField() { if (IsInteractable() && !readOnly) m_Focused = true; }
		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}
		public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
		public override void OnPointerDown(PointerEventData eventData) { base.OnPointerDown(eventData); ActivateInputField(); }
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		protected ScrollRect() { }

		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}
}
