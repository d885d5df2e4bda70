/*
 * Makes a button behave as a radio option within a numbered group. On Start it registers with the
 * RadioGroupManager singleton and hooks the ExtButton click, which raises onSelected with itself.
 * onSelectChanged then pushes the state to the option graphics and stores it. The component
 * unregisters in OnDestroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Option {
    [RequireComponent(typeof(ExtButton))]
    public class RadioButton : MonoBehaviour {
        [SerializeField]
        private int radioGroup = -1;

        [SerializeField]
        protected bool selected;

        [SerializeField]
        protected List<OptionGraphic> optionEffects = new List<OptionGraphic>();

        [SerializeField]
        private string option = string.Empty;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        internal event Action<RadioButton> onSelected = (RadioButton btn) => { };

        public int Group {
            get {
                return radioGroup;
            }
        }

        public string Option {
            get {
                return option;
            }
            set {
                option = value;
            }
        }

        public bool Selected {
            get {
                return selected;
            }
        }

        void Start() {
            // signin tag
            Singleton<RadioGroupManager>.getInstance().AddItem(this);

            ExtButton btn = this.gameObject.GetComponent<ExtButton>();
            btn.onClick.AddListener(onChecked);
            // A button serialized as selected raises onSelected so listeners can react; otherwise
            // it only applies the unselected look to its graphics.
            if(this.selected)
                onSelected(this);
            else
                onSelectChanged(false);
        }

        void OnDestroy() {
            // signout tag
            Singleton<RadioGroupManager>.getInstance().RemoveItem(this);
        }

        internal virtual void onSelectChanged(bool selected) {
            foreach(OptionGraphic effect in optionEffects)
                effect.SetSelected(selected);

            this.selected = selected;
        }

        internal virtual bool onShiftOption() {
            return false;
        }

        void onChecked() {
            onSelected(this);
        }

        /// <summary>
        /// Only stores values; the graphics are updated later, through Start or onSelectChanged.
        /// </summary>
        internal void Init(int radioGroup, bool selected, string option) {
            this.radioGroup = radioGroup;
            this.option = option;
            this.selected = selected;
        }
    };
};
