/*
 * Routes check-box changes to listeners by group number. Each CheckGroup keeps its buttons,
 * subscribes to their onChecked and passes the button's Option and Checked state on to its own
 * onCheckChanged listeners. AddItem and AddCheckChangedListener both create a group on first use,
 * so listeners can register before any button exists. Nothing here removes a group once it is
 * made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Option {

    /// <summary>
    /// 多选按钮管理器
    /// </summary>
    public class CheckGroupManager : Singleton<CheckGroupManager> {

        Dictionary<int, CheckGroup> groups = new Dictionary<int, CheckGroup>();

        /// <summary>
        /// 多选按钮管理组
        /// </summary>
        public class CheckGroup {
            internal int group = -1;
            List<CheckButton> options = new List<CheckButton>();
            /// <summary>
            /// Starts with an empty handler so it can be invoked without a null check even when no
            /// listener is attached.
            /// </summary>
            internal event OnCheckChangedListener onCheckChanged = (string option, bool check) => { };

            internal void AddItem(CheckButton btn) {
                // The Contains check keeps a button from being subscribed twice, which would
                // report each of its changes twice.
                if (!options.Contains(btn)) {
                    options.Add(btn);
                    btn.onChecked += onOptionChecked;
                }
            }

            internal void RemoveItem(CheckButton btn) {
                options.Remove(btn);
                btn.onChecked -= onOptionChecked;
            }

            internal void onOptionChecked(CheckButton btn) {
                onCheckChanged(btn.Option, btn.Checked);
            }
        }

        /// <summary>
        /// 多选按钮改变通知
        /// </summary>
        /// <param name="option"> 变更的选项 </param>
        /// <param name="check"> 选中状态</param>
        public delegate void OnCheckChangedListener(string option, bool check);

        /// <summary>
        /// 增加多选按钮
        /// </summary>
        /// <param name="btn"> 要增加的多选按钮 </param>
        public void AddItem(CheckButton btn) {
            // Groups are found by the button's current Group value, so RemoveItem only finds the
            // button if that value hasn't changed since AddItem.
            if (!groups.ContainsKey(btn.Group)) {
                groups.Add(btn.Group, new CheckGroup() { group = btn.Group });
            }
            groups[btn.Group].AddItem(btn);
        }

        /// <summary>
        /// 移除多选按钮
        /// </summary>
        /// <param name="btn"> 要移除的多选按钮 </param>
        public void RemoveItem(CheckButton btn) {
            if (groups.ContainsKey(btn.Group)) {
                groups[btn.Group].RemoveItem(btn);
            } else {
                Debug.LogWarning("Check Group " + btn.Group + " Not Found!");
            }
        }

        /// <summary>
        /// 增加多选按钮改变侦听
        /// </summary>
        /// <param name="group"> 组 </param>
        /// <param name="listener"> 侦听器 </param>
        public void AddCheckChangedListener(int group, OnCheckChangedListener listener) {
            if (!groups.ContainsKey(group)) {
                groups.Add(group, new CheckGroup() { group = group });
            }
            // Adding the same listener twice makes it run twice per change, and each removal takes
            // off one copy.
            groups[group].onCheckChanged += listener;
        }

        /// <summary>
        /// 移除多选按钮改变侦听
        /// </summary>
        /// <param name="group"> 组 </param>
        /// <param name="listener"> 侦听器 </param>
        public void RemoveCheckChangedListener(int group, OnCheckChangedListener listener) {
            if (groups.ContainsKey(group)) {
                groups[group].onCheckChanged -= listener;
            } else {
                // A missing group only logs a warning, and the listener is not stored anywhere.
                Debug.LogWarning("Check Group " + group + " Not Found!");
            }
        }
    }
}
