/*
 * Shows a reward dialog that lists item ids with counts, and runs an optional callback once the
 * player confirms. Show sets up the instance created by FadeDialog.Show and adds one bonus tile
 * per dictionary entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BonusDialog : FadeDialog
{
	[SerializeField] private UIView bonusContaier;

	/// <summary>
	/// Starts as an empty delegate, so invoking it needs no null check; a null callback passed to
	/// Show adds nothing.
	/// </summary>
	protected event Action onConfirm = delegate() {};

	public static void Show(string title, Dictionary<long, int> bonus, Color backColor, Action confirmCallback = null)
	{
		var dialog = FadeDialog.Show<BonusDialog> (null, "UI/U_BonusDialog");
		dialog.background.color = backColor;
		dialog.title.text = title;

		dialog.onConfirm += confirmCallback;

		if (bonus == null) return;

		foreach (var pair in bonus) {
			dialog.AddBonus(pair.Key, pair.Value);
		}
	}

	public void AddBonus(long itemid, int num)
	{
		UIBonusItem item = this.bonusContaier.AddView<UIBonusItem> ("UI/U_BonusItem", Vector3.zero, Vector3.one, Quaternion.identity);
		item.SetInfo (itemid, num);
	}

	protected override void OnConfirm ()
	{
		// The view is removed before the caller's callback runs.
		base.OnConfirm ();
		this.onConfirm ();
	}
}
