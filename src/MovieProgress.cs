/*
 * A Slider that re-raises its drag and potential-drag pointer events through two public
 * UnityEvents, each after the base Slider has handled the event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MovieProgress : Slider {

	public class DragEvent : UnityEvent<PointerEventData> { }

	private DragEvent m_OnDrag = new DragEvent();

	private DragEvent m_OnInitializePotentialDrag = new DragEvent();

	public DragEvent onDrag {
		get { return m_OnDrag; }
		set { m_OnDrag = value; }
	}

	public DragEvent onInitializePotentialDrag {
		get { return m_OnInitializePotentialDrag; }
		set { m_OnInitializePotentialDrag = value; }
	}

	// Drag event received while dragging.
	public override void OnDrag(PointerEventData eventData) {
		base.OnDrag(eventData);
		// Listeners see the slider value already updated by the base drag handling.
		m_OnDrag.Invoke(eventData);
	}

	// Received when a drag may be about to start.
	public override void OnInitializePotentialDrag(PointerEventData eventData) {
		base.OnInitializePotentialDrag(eventData);
		m_OnInitializePotentialDrag.Invoke(eventData);
	}
}
