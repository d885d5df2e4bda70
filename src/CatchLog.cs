/*
 * Shows a user's catch records and profile, and lets the owner replace the head image from the
 * camera or the album. SetInfo must be called to give the view its guestno. SetInfo toggles the
 * widgets meant only for the owner, resizes the top area and the scroll view, then loads the log
 * and the profile. A picked image comes back as JSON to onRecvImage, is re-encoded as PNG and
 * uploaded. onImageUploaded then loads the stored file and scales the head icon to cover its first
 * size. Adding a favourite updates the favourite count from the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using LitJson;

public class CatchLog : UIView 
{
	[SerializeField]
	ExtButton close;

	[SerializeField]
	ExtButton menu;

	[SerializeField]
	ExtButton photo;

	[SerializeField]
	ExtButton picture;

	[SerializeField]
	ExtButton cancel;

	[SerializeField]
	UIView content;

	[SerializeField]
	Button noRecord;

	[SerializeField]
	Image headIcon;

	[SerializeField]
	Sprite defaultSprite;

	[SerializeField]
	Text nickname;

	[SerializeField]
	GameObject money;

	[SerializeField]
	GameObject ticket;

	[SerializeField]
	GameObject score;

	[SerializeField]
	Text winCount;

	[SerializeField]
	Text favouriteCount;

	[SerializeField]
	Animation contextMenu;

	[SerializeField]
	ExtButton addFavourite;

	/// <summary>
	/// Shape of the JSON handed to onRecvImage; errcode starts at -1, so a reply without one counts
	/// as a failure.
	/// </summary>
	[System.Serializable]
	public class Picasso
	{
		public int width;
		public int height;
		public int errcode = -1;
		public string base64 = string.Empty;
	}

	/// <summary>
	/// Stays -1 until SetInfo is called.
	/// </summary>
	long guestno = -1;
	/// <summary>
	/// Taken in onCreate before any image resizes the head icon, so later uploads are scaled
	/// against the original box.
	/// </summary>
	Vector2 size = Vector2.zero;

	protected override void onCreate()
	{
		base.onCreate ();

		close.onClick.AddListener(CloseView);
		noRecord.onClick.AddListener(CloseView);
		noRecord.gameObject.SetActive(false);

		menu.onClick.AddListener(onContextMenu);
		photo.onClick.AddListener(onOpenCamera);
		picture.onClick.AddListener(onOpenAblum);
		cancel.onClick.AddListener(onCloseMenu);
		size = headIcon.rectTransform.rect.size;

		addFavourite.onClick.AddListener(onAddFavourite);
	}
	
	void CloseView()
	{
		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);

		// Looks up a movie player directly under the UI root by name and closes it if present.
		var transform = UIRoot.Root.transform.FindChild("U_MoviePlayer");
		if(transform != null)
		{
			var player = transform.GetComponent<MoviePlayer>();
			if(player != null)
			{
				player.Close();
			}
		}
	}

	void onContextMenu()
	{
		contextMenu.Play("SHOW_MENU", PlayMode.StopAll);
	}
	
	void onOpenCamera()
	{
		onCloseMenu();
		// This object's name and the method name are passed so the result can reach onRecvImage;
		// renaming either stops delivery.
		CatchLogManager.OpenCamera(name, "onRecvImage");
	}

	void onOpenAblum()
	{
		onCloseMenu();
		CatchLogManager.OpenAlbum(name, "onRecvImage");
	}
	
	/// <summary>
	/// Receives the image.
	/// </summary>
	/// <param name="result">image data message as JSON with errcode, width, height and base64.</param>
	public void onRecvImage(string result)
	{
		Debug.LogWarning("onRecvImage " + result);
		Picasso picasso = JsonMapper.ToObject<Picasso>(result);
		if(picasso.errcode == 0)
		{
			// The JSON width and height only seed the texture; LoadImage replaces its size with
			// the decoded image's. The texture is destroyed once the PNG bytes are taken.
			Texture2D texture = new Texture2D(picasso.width, picasso.height, TextureFormat.ARGB32, false);
			texture.LoadImage(System.Convert.FromBase64String(picasso.base64));
			
			HttpMessage.UploadImageRequest request = new HttpMessage.UploadImageRequest();
			request.png = texture.EncodeToPNG();
			Destroy(texture);
			SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.UploadImageResult>(
				request, onImageUploaded
			);
		}
	}
	
	void onImageUploaded(HttpMessage.UploadImageResult result)
	{
		if(result.errcode == 0 && !string.IsNullOrEmpty(result.file))
		{
			// Only the owner's own upload changes the account's head URL.
			if(guestno == AccountManager.getInstance().AccountID)
			{
				AccountManager.getInstance().HeadURL = result.file;
			}

			FileManager.getInstance().LoadTexture(
				guestno, result.file, true, delegate(long id, Texture2D texture)
				{
					if(texture != null)
					{
						headIcon.sprite = Sprite.Create(
							texture,
							new Rect(0, 0, texture.width, texture.height),
							new Vector2(0.5f, 0.5f)
						);

						headIcon.type = Image.Type.Simple;
						headIcon.color = Color.white;

						// The larger ratio makes the image cover the box. For example, a 200x200
						// box and a 400x300 texture give a scale of max(0.5, 0.667), so 267x200,
						// and the width overflows.
						float scale = Mathf.Max(size.x / texture.width, size.y / texture.height);

						headIcon.rectTransform.SetSizeWithCurrentAnchors(
							RectTransform.Axis.Horizontal, texture.width * scale
						);

						headIcon.rectTransform.SetSizeWithCurrentAnchors(
							RectTransform.Axis.Vertical, texture.height * scale
						);
					}
				});
		}
	}

	void onCloseMenu()
	{
		contextMenu.Play("HIDE_MENU", PlayMode.StopAll);
	}

	void onAddFavourite()
	{
		HttpMessage.AddFavouriteRequest request = new HttpMessage.AddFavouriteRequest
		{
			guestno = guestno
		};

		SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.AddFavouriteResult>(
			request, delegate(HttpMessage.AddFavouriteResult result)
			{
				if(result.errcode == 0)
				{
					favouriteCount.text = result.favourite.ToString();
				}
			});
	}

	public void SetInfo(long guestno)
	{
		this.guestno = guestno;

		bool isSelf = guestno == AccountManager.getInstance().AccountID;
		menu.gameObject.SetActive(isSelf);
		money.SetActive(isSelf);
		ticket.SetActive(isSelf);
		score.SetActive(isSelf);
		// Only another user's profile can be favourited.
		addFavourite.interactable = !isSelf;

		if(isSelf)
		{
			headIcon.gameObject.AddComponent<UIHeadIconMonitor>();
		}

		(base.transform.FindChild("top") as RectTransform).SetSizeWithCurrentAnchors(
			RectTransform.Axis.Vertical, isSelf ? 700 : 620);

		(base.transform.FindChild("ScrollView") as RectTransform).offsetMax = new Vector2(
			0, isSelf ? -700 : -620);

		// The labels and records are filled when the load returns. A missing head URL or a failed
		// texture falls back to defaultSprite with a tint.
		SingletonBehaviour<CatchLogManager>.getInstance().LoadUserLog(guestno, delegate(HttpMessage.UserCatchListResult result) {
			UpdateView(CatchLogManager.getInstance().getUserLog(guestno, CatchLogManager.DESCEND));

			nickname.text = result.nickname;
			winCount.text = result.times.ToString();
			favouriteCount.text = result.favourite.ToString();
			if(!string.IsNullOrEmpty(result.headurl))
			{
				FileManager.getInstance().LoadTexture(
					guestno, result.headurl, true, delegate(long id, Texture2D texture)
					{
						if(texture != null)
						{
							headIcon.sprite = Sprite.Create(
								texture,
								new Rect(0, 0, texture.width, texture.height),
								new Vector2(0.5f, 0.5f)
							);
							headIcon.type = Image.Type.Simple;
							headIcon.color = Color.white;
						}
						else
                        {
                            headIcon.sprite = defaultSprite;
                            headIcon.color = new Color(126f / 255, 201f / 255, 191f / 255);
						}
					});
			}
			else
			{
				headIcon.sprite = defaultSprite;
				headIcon.color = new Color(126f / 255, 201f / 255, 191f / 255);
			}
		});
	}

	void UpdateView(List<CatchData> logList)
	{
		// The no-record button also closes the view when clicked.
		noRecord.gameObject.SetActive(logList.Count == 0);
		GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_CatchBlock");
		for(int i = 0; i < logList.Count; ++i)
		{
			UICatchItem item = content.AddView<UICatchItem>(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
			// The `as` cast hands null to SetInfo for any record that is not UserCatchData.
			item.SetInfo(logList[i] as UserCatchData, guestno == AccountManager.getInstance().AccountID);
			item.gameObject.SetActive(true);
		}
	}
}
