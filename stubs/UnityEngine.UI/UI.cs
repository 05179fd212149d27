// Stand-in for Unity's UI controls: state, events and clicks, nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1.0f;
	}

	public class Text : Graphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		public bool IsInteractable()
		{
			if( !interactable )
				return false;

			// Every ancestor's CanvasGroup counts here; Unity stops at a group with
			// ignoreParentGroups set, which this stub lacks.
			for( Transform t = transform; t != null; t = t.parent )
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if( group != null && !group.interactable )
					return false;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public virtual void OnPointerClick( PointerEventData eventData )
		{
			if( eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable() )
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		protected bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if( m_IsOn == value )
					return;
				m_IsOn = value;
				onValueChanged.Invoke( value );
			}
		}

		public virtual void OnPointerClick( PointerEventData eventData )
		{
			// Any pointer button toggles here; Unity's Toggle reacts only to the left button.
			if( IsActive() && IsInteractable() )
				isOn = !isOn;
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public string text = string.Empty;
		public SubmitEvent onEndEdit = new SubmitEvent();

		// No caret or selection here: nothing is drawn or typed into.
		public void SelectAll()
		{
		}

		public virtual void OnPointerClick( PointerEventData eventData )
		{
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		/// <summary>
		/// A plain field: assigning it fires no onValueChanged, unlike Unity's Dropdown.value
		/// setter.
		/// </summary>
		public int value;
		public DropdownEvent onValueChanged = new DropdownEvent();
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		public float size;
		public ScrollEvent onValueChanged = new ScrollEvent();

		[SerializeField]
		protected float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				if( m_Value == value )
					return;
				m_Value = value;
				onValueChanged.Invoke( value );
			}
		}
	}
}
