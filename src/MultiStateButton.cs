/*
 * Button that moves to the next state on each click. The state count is the longest of the sprite,
 * color and event lists. Each state sets its sprite and color on the affected graphic's Image
 * where present, and runs its event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class MultiStateButton : Button {
    
	public Graphic m_AffectedImage;

    public List<Sprite> m_ButtonTextures;
    public List<Color> m_ButtonColors;

	public List<UnityEvent> m_ButtonEvents;

	public int m_ButtonState;
	
	int m_StateCount;
	
	protected override void Awake() 
	{
		base.Awake();

        if(m_ButtonTextures == null)
            m_ButtonTextures = new List<Sprite>();

        if (m_ButtonEvents == null)
            m_ButtonEvents = new List<UnityEvent>();

        if (m_ButtonColors == null)
            m_ButtonColors = new List<Color>();

		// 3 sprites, 2 events and no colors give 3 states.
		m_StateCount = Mathf.Max(m_ButtonTextures.Count, m_ButtonEvents.Count, m_ButtonColors.Count);
	}
	
	protected override void Start () {
        base.Start();
    }
	
    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Only a click that the base button takes moves to the next state.
        if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            Toggle();
    }

    public void Toggle()
    {
        // Wraps to 0 after the last state, as from 2 with 3 states; with every list empty the
        // count is 0 and the modulo throws DivideByZeroException.
        m_ButtonState = (m_ButtonState + 1) % m_StateCount;
        OnButtonStateChange(true);
    }

    public void OnButtonStateChange(bool logic)
    {
        Image image = m_AffectedImage.GetComponent<Image>();

        if (image != null && m_ButtonState < m_ButtonTextures.Count && m_ButtonTextures[m_ButtonState] != null)
            image.sprite = m_ButtonTextures[m_ButtonState];

        if (image != null && m_ButtonState < m_ButtonColors.Count)
            image.color = m_ButtonColors[m_ButtonState];

        // Passing false updates only the visuals.
        if (logic)
            LogicButtonStateChange();
    }

    void LogicButtonStateChange()
    {
        if (m_ButtonState < m_ButtonEvents.Count && m_ButtonEvents[m_ButtonState] != null)
            m_ButtonEvents[m_ButtonState].Invoke();
    }
}
