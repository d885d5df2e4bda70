/*
 * Drives tutorial highlights. Each serialized GuideInfo pairs a guide ID with a mask image and a
 * target, and UpdateUI shows each mask whose guide AccountManager reports as current, pointing
 * HighlightMask at it. The object hides itself when no guide is current, and GuideFinish reports
 * completion and then runs the check again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGuide : MonoBehaviour {
	[SerializeField]
	private List<GuideInfo> guides = new List<GuideInfo>();
	private HighlightMask mask;

	void Awake() {
		mask = transform.GetComponent<HighlightMask>();
		UpdateUI();
	}
	void UpdateUI() {
		// Walks backwards so RemoveAt skips nothing; entries failing hasGuide are hidden and
		// dropped from the list for good.
		for(int i=guides.Count -1; i>= 0; --i) {
			if(!AccountManager.getInstance().hasGuide(guides[i].guideID)) {
				guides[i].mask.gameObject.SetActive(false);
				guides.RemoveAt(i);
			} 
		}
		bool active = false;
		for(int i=0; i<guides.Count; ++i) {
			bool guide = AccountManager.getInstance().isGuide(guides[i].guideID);
			guides[i].mask.gameObject.SetActive(guide);
			active = active || guide;
			if(guide) {
				Debug.Log("Start Guide: " + guides[i].guideID);
				mask.SetMask(guides[i].mask, guides[i].target, guides[i].offset, guides[i].expand, guides[i].deltaSize);
			}
		}
		gameObject.SetActive(active);
	}
	/// <summary>
	/// Stores the target for later UpdateUI calls, and moves the live mask at once only when this
	/// guide is the current one.
	/// </summary>
	public void SetTarget(int guideID, RectTransform target, Vector3 offset) {
		foreach(GuideInfo info in guides) {
			if(info.guideID == guideID) {
				info.target = target;
				info.offset = offset;
			}
		}
		if(AccountManager.getInstance().isGuide(guideID)) {
			mask.SetTarget(target, offset);
		}
	}

	public void GuideFinish() {
		AccountManager.getInstance().GuideFinish();
		UpdateUI();
	}


	[System.Serializable]
	public class GuideInfo {
		public int guideID;
		public Image mask;
		public RectTransform target;
		public bool expand;
		public Vector3 offset = Vector3.zero;
		public Vector2 deltaSize = Vector2.zero;
	}
}
