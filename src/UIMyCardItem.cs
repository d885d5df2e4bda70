/*
 * A card row in a purchase list. SetInfo fills the title, reward and days-left text and sets the
 * action button's sprite and state from a type code. When the data carries a card, it also loads
 * the card's logo and icon images asynchronously. Pressing the button raises onGetClick with the
 * data from the last SetInfo, and the handler decides what the press does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMyCardItem : UIView
{
    [SerializeField]
    private ExtButton payButton;
    [SerializeField]
    private GameObject top;
    [SerializeField]
    private Text lblCoin;
    [SerializeField]
    private Image imgIcon;
    [SerializeField]
    private Image imgLogo;
    [SerializeField]
    private Text lblGain;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private Image board;
    [SerializeField]
    private CountDownText tips;



    [SerializeField]
    private Sprite buySprite;
    [SerializeField]
    private Sprite getSprite;
    [SerializeField]
    private Sprite receivedSprite;

    public event Action<UserCardData> onGetClick = delegate (UserCardData data) { };

    private UserCardData data;

    protected override void onCreate()
    {
        base.onCreate();
        payButton.onClick.AddListener(Pay);
    }

    public void SetInfo(UserCardData item, string title, string reward, string leftDay, int type)
    {
        data = item;
        lblCoin.text = title;
        lblGain.text = reward;
        tips.Text = leftDay;
        // The logo area and the countdown start off; only a card with a logo brings the top area
        // back, and the countdown is not enabled here.
        top.SetActive(false);
        tips.enabled = false;

        // Types 0 and 1 leave the button pressable with their own sprite, and 2 shows the received
        // sprite and blocks presses; any other value keeps whatever the button had before.
        switch(type)
        {
            case 0:
                payButton.image.sprite = buySprite;
                payButton.interactable = true;
                break;
            case 1:
                payButton.image.sprite = getSprite;
                payButton.interactable = true;
                break;
            case 2:
                payButton.image.sprite = receivedSprite;
                payButton.interactable = false;
                break;
        }

        // Without a card no image is requested and the loading indicator stays.
        if (item.card != null)
        {
            top.SetActive(!string.IsNullOrEmpty(item.card.logo));

            // The logo is requested with id 0 and replaces the sprite only when a texture arrives.
            SingletonBehaviour<FileManager>.getInstance().LoadTexture(0, item.card.logo, true,
                (long id, Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        imgLogo.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        imgLogo.type = Image.Type.Simple;
                    }
                });

            SingletonBehaviour<FileManager>.getInstance().LoadTexture(item.id, item.card.icon, true,
                (long id, Texture2D texture) =>
                    {
                        // The loading indicator goes as soon as the icon answer comes, even if the
                        // texture is null; the icon is then fitted into its rect without
                        // enlarging.
                        GameObject.Destroy(loading);
                        if (texture != null)
                        {
                            imgIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            imgIcon.type = Image.Type.Simple;
                            Vector2 size = imgIcon.rectTransform.rect.size;
                            float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                            imgIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
                            imgIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
                        }
                    });
        }
    }

    private void Pay()
    {
        onGetClick(data);
    }

}
