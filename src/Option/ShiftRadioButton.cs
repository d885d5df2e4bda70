/*
 * A radio button that cycles through a list of option values and sprite pairs. onShiftOption
 * advances the cursor with wraparound, copies that entry's option and sprites into the object's
 * RadioButton and OptionSprite, and then marks the button selected. Deselecting resets it to the
 * first entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Option {
    [RequireComponent(typeof(ExtButton))]
    public class ShiftRadioButton : RadioButton {
        [Serializable]
        public class OptionGroup {
            public string option = string.Empty;

            public Sprite normal;

            public Sprite selected;
        }

        [SerializeField]
        private List<OptionGroup> options = new List<OptionGroup>();

        private int cursor;

        void ShiftOption(int csr) {
            cursor = csr;

            // Both lookups are optional; a missing component is skipped.
            RadioButton radio = this.gameObject.GetComponent<RadioButton>();
            OptionSprite spr = this.gameObject.GetComponent<OptionSprite>();
            if(radio != null)
                radio.Option = options[cursor].option;
            if(spr != null) {
                spr.Normal = options[cursor].normal;
                spr.Selected = options[cursor].selected;
            }
        }

        internal override void onSelectChanged(bool selected) {
            if(!selected && options.Count > 0)
                ShiftOption(0);

            foreach(OptionGraphic effect in optionEffects)
                effect.SetSelected(selected);

            this.selected = selected;
        }

        internal override bool onShiftOption() {
            // An empty list leaves the state untouched and reports false.
            if(options.Count <= 0)
                return false;

            // With three options, cursor 2 wraps to (2 + 1) % 3 = 0.
            ShiftOption((cursor + 1) % options.Count);
            onSelectChanged(true);

            return true;
        }
    };
};
