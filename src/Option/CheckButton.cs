/*
 * A toggle button in the Option namespace: each click flips its checked state, updates its
 * OptionGraphic effects and raises onChecked with itself. It stays registered with
 * CheckGroupManager from Start until it is destroyed. Init lets code in the same assembly set its
 * group, state and option text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Option {
	[RequireComponent(typeof(ExtButton))]
	public class CheckButton : MonoBehaviour {
		private int group = -1;
		private bool check = false;
		private ExtButton btn;

		[SerializeField] private List<OptionGraphic> optionEffects = new List<OptionGraphic>();
		[SerializeField] private string option = string.Empty;

		/// <summary>
		/// The empty default handler lets onChecked be raised when nothing has subscribed.
		/// </summary>
		internal event Action<CheckButton> onChecked = delegate(CheckButton btn) { };

		public bool Checked {
			get { return this.check; }
		}

		public int Group {
			get { return this.group; }
		}

		public string Option {
			get { return this.option; }
		}

		private void Start() {
			Singleton<CheckGroupManager>.getInstance().AddItem(this);
			this.btn = gameObject.GetComponent<ExtButton>();

			// The effects and onChecked first report the initial state here, after the manager
			// already holds the item.
			this.updateEffects();
			this.onChecked(this);

			this.btn.onClick.AddListener(this.OnClick);
		}

		private void OnDestroy() {
			Singleton<CheckGroupManager>.getInstance().RemoveItem(this);
		}

		private void OnClick() {
			this.check = !this.check;
			this.updateEffects();
			this.onChecked(this);
		}

		private void updateEffects() {
			foreach(OptionGraphic graphic in this.optionEffects) {
				graphic.SetSelected(this.check);
			}
		}

		internal void Init(int group, bool check, string option) {
			this.group = group;
			this.check = check;
			this.option = option;
		}
	}
}
