/*
 * A Button that also raises onPress and onRelease and plays Pressed/Normal animator triggers. It
 * does this for left-button pointer input and for OnTouchBegin/OnTouchEnd messages such as
 * ForceRaycast sends. None of this fires while the button is not interactable.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ExtButton : Button {
	public UnityEvent onPress {
		get { return m_OnPress; }
		set { m_OnPress = value; }
	}

	public UnityEvent onRelease {
		get { return m_OnRelease; }
		set { m_OnRelease = value; }
	}

	/// <summary>
	/// FormerlySerializedAs keeps Inspector values that were saved under the names onPress and
	/// onRelease.
	/// </summary>
	[FormerlySerializedAs("onPress"), SerializeField]
	private UnityEvent m_OnPress = null;

	[FormerlySerializedAs("onRelease"), SerializeField]
	private UnityEvent m_OnRelease = null;

	private Animator animator = null;

	protected override void Awake () {
		base.Awake ();

		this.animator = this.gameObject.GetComponent<Animator>();
	} 

	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);

		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		if(this.interactable) {
			if(this.animator != null) {
				this.animator.SetTrigger("Pressed");
			}

			this.m_OnPress.Invoke();
		}
	}

	public override void OnPointerUp(PointerEventData eventData) {
		base.OnPointerUp (eventData);

		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		if(this.interactable) {
			if(this.animator != null) {
				this.animator.SetTrigger("Normal");
			}

			this.m_OnRelease.Invoke();
		}
	}

	public void OnTouchBegin() {
		if(this.interactable) {
			if(this.animator != null) {
				this.animator.SetTrigger("Pressed");
			}

			this.m_OnPress.Invoke();
		}
	}

	/// <summary>
	/// Unlike OnPointerUp, this invokes onClick itself, because a touch reported by message brings
	/// no pointer click for the base Button to handle.
	/// </summary>
	public void OnTouchEnd() {
		if(this.interactable) {
			if(this.animator != null) {
				this.animator.SetTrigger("Normal");
			}

			this.m_OnRelease.Invoke();
			this.onClick.Invoke();
		}
	}
}
