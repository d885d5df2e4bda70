/*
 * Shows one cart entry with its item, the time it was obtained, and a countdown to its order
 * deadline. SetInfo records the cart number, sets the check box from the cart manager's selection,
 * and loads the icon asynchronously. Each frame, Update rebuilds the countdown text from the time
 * manager's delta to the deadline.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UICartItem : UIView
{
    [SerializeField]
    private Option.CheckButton check;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text itemName;

    [SerializeField]
    private Text time;

    [SerializeField]
    private Text expire;

    [SerializeField]
    private GameObject loading;

    [SerializeField]
    private Color clr = Color.white;

    private long cartid;

    public long CartID
    {
        get
        {
            return cartid;
        }
    }

    /// <summary>
    /// The deadline; SetInfo replaces it with the obtained time plus seven days.
    /// </summary>
    private DateTime startDate = DateTime.Now;

    protected override void onCreate()
    {
        base.onCreate();
    }

    private void Update()
    {
        // Rebuilt every frame, and only the two largest nonzero units are shown. For example, 1
        // day 5 hours shows days and hours, and 3 minutes 12 seconds shows minutes and seconds.
        TimeSpan span = SingletonBehaviour<TimeManager>.getInstance().getDelta(startDate);
        string d = string.Empty;
        if (span.Days > 0)
        {
            d += string.Format("{0}天{1}小时", span.Days, span.Hours);
        }
        else if (span.Hours > 0)
        {
            d += string.Format("{0}小时{1}分", span.Hours, span.Minutes);
        }
        else if (span.Minutes > 0)
        {
            d += string.Format("{0}分钟{1}秒", span.Minutes, span.Seconds);
        }
        else
        {
            d += string.Format("{0}秒", span.Seconds);
        }

        // Converts the inspector colour to a rich-text hex tag including alpha; white gives
        // FFFFFFFF.
        expire.text = string.Format("请<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>内下单，逾期视为放弃。", (int)(clr.r * 255f), (int)(clr.g * 255f), (int)(clr.b * 255f), (int)(clr.a * 255f), d);
    }

    public void SetInfo(CartData data, int checkGroup)
    {
        cartid = data.NO;
        ItemInfo p = SingletonBehaviour<ItemManager>.getInstance()[data.ID];
        time.text = "获得时间 " + data.TIME;
        // The TIME text must parse as a date, or Parse throws and the rest of SetInfo is skipped.
        startDate = DateTime.Parse(data.TIME).AddDays(7d);
        // The cart number, as text, is the check value, and the box starts checked when the cart
        // manager already has it selected.
        check.Init(checkGroup, SingletonBehaviour<CartManager>.getInstance().isSelected(cartid), cartid.ToString());

        // An unknown item leaves the name, icon and loading marker as they were.
        if (p != null)
        {
            itemName.text = p.name;
            SingletonBehaviour<FileManager>.getInstance().LoadTexture(p.id, p.icon, true, delegate(long id, Texture2D texture)
            {
                Destroy(loading);

                if (texture != null)
                {
                    icon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    icon.type = Image.Type.Simple;

                    Vector2 size = icon.rectTransform.rect.size;
                    // Shrinks to fit the icon rect without enlarging it, keeping the texture's
                    // aspect ratio.
                    float ratio = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                    icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * ratio);
                    icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * ratio);
                }
            });
        }
    }
}
