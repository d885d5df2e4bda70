/*
 * A banner cell in a layout that holds an image and an id and is sized through its LayoutElement.
 * On click it looks up the id in MixDataManager's parallel Statuses and Extras lists to decide
 * what to open. Copy clones another item's image and id, while SetImage assigns them directly.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
[RequireComponent(typeof(Image))]
public class BannerItem : MonoBehaviour {
	[SerializeField] private Image sprite;
	[SerializeField] private LayoutElement layout;
	/// <summary>
	/// -1 means no id, and onClick then does nothing because the bounds check fails.
	/// </summary>
	private int id = -1;
	public enum Status {
		HIDE,
		HELP,
		PAY,
		LOTTERY,
		INVITE,
		URL
	}

	public float Width {
		get {
			return layout.preferredWidth;
		}
	}

	public void Copy(BannerItem item) {
		sprite.sprite = item.sprite.sprite;
		sprite.type = item.sprite.type;
		id = item.id;
	}

	/// <summary>
	/// Setting min and preferred to the same values keeps layout from sizing the item below the
	/// given size, and Width reads the preferred width back.
	/// </summary>
	public void SetSize(Vector2 vec) {
		layout.minWidth = vec.x;
		layout.minHeight = vec.y;

		layout.preferredWidth = vec.x;
		layout.preferredHeight = vec.y;
	}

	public void SetImage(long id, Sprite sprite) {
		this.sprite.sprite = sprite;
		this.sprite.type = Image.Type.Simple;
		this.id = (int)id;
	}

	public void onClick() {
		List<int> statuses = SingletonBehaviour<MixDataManager>.getInstance().Statuses;
		List<string> extras = SingletonBehaviour<MixDataManager>.getInstance().Extras;
		// Statuses[id] is cast to Status, so 2 opens the pay dialog and 5 opens the URL stored at
		// Extras[id]; HIDE, HELP and any unlisted value fall to the default case.
		if(statuses.Count > id && id >= 0) {
			Status status = (Status)statuses[id];
			switch(status) {
				case BannerItem.Status.PAY:
					UIRoot.Root.AddView<PayDialog>("UI/U_PayDialog", Vector3.zero, Vector3.one, Quaternion.identity);
					break;

				case BannerItem.Status.LOTTERY:
					GetComponentInParent<Shop>().ShowWelfare();
					break;

				case BannerItem.Status.INVITE:
					Help inviteDlg = UIRoot.Root.AddView<Help>("UI/U_Help", Vector3.zero, Vector3.one, Quaternion.identity);
					inviteDlg.SetInfo(SingletonBehaviour<MixDataManager>.getInstance().HelpInvite, Status.INVITE);
					break;

                case BannerItem.Status.URL:
                    Application.OpenURL(extras[id]);
                    break;

                default:
					if(extras.Count > id && id >= 0 && !string.IsNullOrEmpty(extras[id])) {
						Help help = UIRoot.Root.AddView<Help>("UI/U_Help", Vector3.zero, Vector3.one, Quaternion.identity);
						help.SetInfo(extras[id], status);
					}
					break;
			}
		}
	}
}
