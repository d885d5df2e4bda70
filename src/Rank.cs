/*
 * Shows a ranking list view. onCreate wires the back, close, help, period and category buttons,
 * then fills the list for period 0 and category 0. Switching the period resets the category to 0
 * and rebuilds the list. Switching the category clears and rebuilds the rows, the player's own
 * place and the player's points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard with two periods (currType) and two categories (currRankType). Data is looked up by
/// the key category + period * 2, which gives keys 0 to 3.
/// </summary>
public class Rank : UIView
{
	[SerializeField]
	ExtButton close;
	[SerializeField]
	ExtButton back;
	[SerializeField]
	UIView content;
	[SerializeField]
	Text rank;
	[SerializeField]
	Text nickname;
	[SerializeField]
	Text point;
	[SerializeField]
	Text rankName;
	[SerializeField]
	List<ExtButton> rankButton;
	[SerializeField]
	ExtButton helpButton;
	[SerializeField]
	GameObject tip;
	[SerializeField]
	List<ExtButton> typeButton;
	[SerializeField]
	ExtButton typeSelected;
	[SerializeField]
	List<Sprite> currentRankImages;
	[SerializeField]
	List<Sprite> otherRankImages;
	[SerializeField]
	List<string> rankNames;
	[SerializeField]
	List<GameObject> rankTypeMarks;

	int currType;
	/// <summary>
	/// Starts at -1 so that the first SetRankType(0) gets past its equality guard; SetType sets it
	/// back to -1 for the same reason.
	/// </summary>
	int currRankType = -1;

	protected override void onCreate()
	{
		base.onCreate();
		back.onClick.AddListener(() =>
		{
			Close(0);
		});
		close.onClick.AddListener(() =>
		{
			Close(1);
		});
		SetRankType(0);
		helpButton.onClick.AddListener(() =>
		{
			ShowTip();
		});
		typeButton[0].onClick.AddListener(() =>
		{
			SetType(0);
		});
		typeButton[1].onClick.AddListener(() =>
		{
			SetType(1);
		});
		rankButton[0].onClick.AddListener(() =>
		{
			SetRankType(0);
		});
		rankButton[1].onClick.AddListener(() =>
		{
			SetRankType(1);
		});
	}

	protected override void onDestroy()
	{
		base.onDestroy();
	}

	/// <summary>
	/// Type 0 (back) opens the shop with its info bar shown, and type 1 (close) opens it without.
	/// The shop slides in from one screen width to the left while this view slides out to the
	/// right, and RemoveView runs when that move ends.
	/// </summary>
	void Close(int type)
	{
		Shop shop = UIRoot.Root.AddView<Shop>("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
		shop.ShowInfobar(type==0);
		shop.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero, null);
		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
	}

	void SetType(int type)
	{
		if (currType == type)
		{
			return;
		}
		currType = type;
		for (int i = 0; i < typeButton.Count; ++i)
		{
			typeButton[i].image.color = i == type ? Color.white : new Color(47 / 255.0f, 111 / 255.0f, 106 / 255.0f);
		}
		// Period 1 mirrors the selection marker by turning it 180 degrees about the Y axis.
		typeSelected.transform.rotation = type == 1 ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 0, 0);
		currRankType = -1;
		SetRankType(0);
	}

	void SetRankType(int type)
	{
		if (currRankType == type)
		{
			return;
		}
		currRankType = type;
		content.RemoveChildren();
		// Stays 0 unless the account appears in the list, and the last matching row wins; 0 is
		// shown as /.
		int rankNumber = 0;
		// For example, category 0 (consumption) with period 1 (weekly) reads key 2.
		List<RankData> datas = SingletonBehaviour<RankManager>.getInstance().AllItems(type + currType * 2);
		GameObject template = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_RankItem");
		// rankButton, both sprite lists and rankNames are indexed by category, so each needs at
		// least two entries.
		for (int i = 0; i < rankButton.Count; ++i)
		{
			rankButton[i].image.sprite = i == type ? currentRankImages[i] : otherRankImages[i];
		}
		rankName.text = rankNames[type];
		for (int i = 0; i < rankTypeMarks.Count; ++i)
		{
			rankTypeMarks[i].SetActive(false);
		}
		// Rows are numbered from 1 in the order RankManager returns them; an empty list leaves the
		// content empty and the rank shown as /.
		for (int i = 0; i < datas.Count; i++)
		{
			RankData data = datas[i];
			UIRankItem item = content.AddView<UIRankItem>(template, Vector3.zero, Vector3.one, Quaternion.identity);
			item.SetInfo(i + 1, data, type);
			if (data.guestno == SingletonBehaviour<AccountManager>.getInstance().AccountID)
			{
				rankNumber = i + 1;
			}
		}
		rank.text = rankNumber > 0 ? string.Format("{0}", rankNumber) : "/";
		nickname.text = SingletonBehaviour<AccountManager>.getInstance().NickName;
		point.text = string.Format("{0}", SingletonBehaviour<RankManager>.getInstance().SelfRank(type + currType * 2));
		// The help button is only available for category 0, and the tip is always closed after a
		// switch.
		helpButton.gameObject.SetActive(currRankType == 0);
		tip.gameObject.SetActive(false);
	}

	void ShowTip()
	{
		tip.gameObject.SetActive(!tip.gameObject.activeSelf);
	}
}
