/*
 * Groups radio buttons by an integer group number and keeps at most one of them selected per
 * group. Buttons register through AddItem and report clicks through their onSelected event. The
 * group then records the choice, tells listeners the chosen option string and tells each button
 * whether it is now the selected one. AddItem or AddSelectChangedListener creates a group on first
 * use, so listeners may register before any button exists. RemoveItem, RemoveSelectChangedListener
 * and SelectOption only log a warning for an unknown group.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Option
{
    public class RadioGroupManager : Singleton<RadioGroupManager>
    {
        public delegate void OnSelectChangedListener(String option);

        internal class RadioGroup
        {
            internal int group = -1;
            List<RadioButton> options = new List<RadioButton>();
            RadioButton selected;
            internal event OnSelectChangedListener onSelectChanged = (String option) => { };

            internal void AddItem(RadioButton btn)
            {
                // A button added twice is subscribed only once, so its clicks are not handled
                // twice.
                if (!options.Contains(btn))
                {
                    options.Add(btn);
                    btn.onSelected += onOptionSelected;
                }
            }

            internal void RemoveItem(RadioButton btn)
            {
                options.Remove(btn);
                btn.onSelected -= onOptionSelected;
                if (btn == selected)
                {
                    selected = null;
                }
                // Removing the selected button moves the choice to the first remaining one; this
                // also happens when nothing had been selected yet. An emptied group keeps selected
                // null and sends no notice.
                if (options.Count > 0 && selected == null)
                {
                    onOptionSelected(options[0]);
                }
            }

            void onOptionSelected(RadioButton btn)
            {
                // Clicking the already selected button asks it to shift its option. Listeners hear
                // about it only when onShiftOption returns true, and the other buttons are not
                // touched.
                if (btn != null && btn == selected)
                {
                    if (btn.onShiftOption())
                    {
                        onSelectChanged(btn.Option);
                    }
                }
                else
                {
                    selected = btn;
                    // A null button clears the selection: listeners get null and every button is
                    // told it is unselected.
                    onSelectChanged(btn != null ? btn.Option : null);
                    foreach(RadioButton option in options)
                    {
                        option.onSelectChanged(btn == option);
                    }
                }
            }

            internal void onOptionSelected(String option)
            {
                RadioButton btn = null;
                foreach (RadioButton temp in options)
                {
                    // The first button whose Option matches wins; with no match btn stays null and
                    // the call clears the selection.
                    if (temp.Option.Equals(option))
                    {
                        btn = temp;
                        break;
                    }
                }
                onOptionSelected(btn);
            }
        }

        Dictionary<int, RadioGroup> groups = new Dictionary<int, RadioGroup>();

        public void AddItem(RadioButton btn)
        {
            if (!groups.ContainsKey(btn.Group))
            {
                // The object initializer stores the group number on the new group.
                groups.Add(btn.Group, new RadioGroup{ group = btn.Group});
            }
            groups[btn.Group].AddItem(btn);
        }


        public void RemoveItem(RadioButton btn)
        {
            if (groups.ContainsKey(btn.Group))
            {
                groups[btn.Group].RemoveItem(btn);
            }
            else
            {
                Debug.LogWarning(String.Format("Check Group {0} Not Found!", btn.Group));
            }
        }

        public void AddSelectChangedListener(int group, OnSelectChangedListener listener)
        {
            if (!groups.ContainsKey(group))
            {
                groups.Add(group, new RadioGroup { group = group});
            }
            groups[group].onSelectChanged += listener;
        }

		public void RemoveSelectChangedListener(int group, OnSelectChangedListener listener)
        {
            if (groups.ContainsKey(group))
            {
                groups[group].onSelectChanged -= listener;
            }
            else
            {
                Debug.LogWarning(String.Format("Check Group {0} Not Found!", group));
            }
        }

        public void SelectOption(int group, String option)
        {
            if (groups.ContainsKey(group))
            {
                groups[group].onOptionSelected(option);
            }
            else
            {
                Debug.LogWarning(String.Format("Check Group {0} Not Found!", group));
            }
		}
	}
}
