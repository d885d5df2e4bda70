/*
 * Shows one shop tile: status overlays, price with an optional discount, the id label and an
 * animated picture. SetInfo fills the labels and starts a coroutine that loads each icon frame. A
 * manager status event refreshes only the tile whose shop id matches, and a click reports that id.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShopItem : UIView
{
    /// <summary>
    /// No default handler here, so enterShop checks for null before raising it.
    /// </summary>
    public event Action<long> onClick;
    public event Action<long> onDeviceHistory = d => { }; 

    private long shop_id;

    [SerializeField]
    private Image picture;
    [SerializeField]
    private GameObject busy;
    [SerializeField]
    private GameObject repair;
    [SerializeField]
    private GameObject newItem;
    [SerializeField]
    private GameObject creative;
    [SerializeField]
    private GameObject soldout;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text cost;
    [SerializeField]
    private Text id;
    [SerializeField]
    private GameObject strike;
    [SerializeField]
    private GameObject sale;
    [SerializeField]
    private Text percent;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private SpriteAnimation animation;
    [SerializeField]
    private GameObject belong;
    [SerializeField]
    private Text belongName;

    public long ID
    {
        get { return shop_id; }
    }

    protected void Awake()
    {
        ExtButton btn = gameObject.GetComponent<ExtButton>();
        btn.onClick.AddListener(enterShop);

        // The manager's event is removed again in OnDestroy, so it stops calling this tile once
        // the tile is destroyed.
        ShopManager.getInstance().onStatusUpdate += onStatusUpdate;
        ShowHideID();
    }

    public void ShowHideID() {
        // Shows or hides the id label's parent from a static flag.
        id.transform.parent.gameObject.SetActive(Shop.showHideID);
    } 

    protected void OnDestroy()
    {
        ShopManager.getInstance().onStatusUpdate -= onStatusUpdate;
    }

    public void SetInfo(ShopInfo info)
    {
        // A null info leaves the tile unchanged.
        if (info != null)
        {
            shop_id = info.shopid;
            // Overlays follow a priority: sold out hides repair and busy, and repair hides busy.
            // New is suppressed when creative is shown.
            soldout.SetActive(info.Soldout);
            repair.SetActive(!info.Soldout && info.Repair);
            busy.SetActive(!info.Soldout && !info.Repair && info.Busy);
            newItem.SetActive(info.NewItem && !info.Creative);
            creative.SetActive(info.Creative);

            // A sale of 100 or more means no discount.
            if (info.sale >= 100)
            {
                cost.text = string.Format("{0}／次",info.cost);
                sale.SetActive(false);
                strike.SetActive(false);
            }
            else
            {
                // The discounted price uses integer arithmetic. Cost 25 and sale 70 give 1750 /
                // 100 = 17.
                cost.text = string.Format("{0}／次\n<size=16>{1}／次</size>",
                    info.cost,
                    info.cost * info.sale / 100);
                strike.SetActive(true);
                sale.SetActive(true);
                // The sale is shown on a ten-point scale: 80 becomes 8 and 75 becomes 7.5, because
                // the #.# format drops a zero fraction.
                percent.text = string.Format("{0:#.#}", info.sale * 0.1f);
            }
            id.text = string.Format("{0}", shop_id);

            StartCoroutine(loadImage(info));
        }
    }


    IEnumerator loadImage(ShopInfo info)
    {
        // Waits one frame before loading.
        yield return null;

        loading.SetActive(true);
        // Clears frames left from any earlier info, since SetInfo can run again on the same tile.
        animation.Clear();

        ItemInfo item = ItemManager.getInstance()[info.modelid];
        if (item != null)
        {
            itemName.text = item.name;
            belongName.text = string.Format("{0}",item.Belong_Name);
            belong.gameObject.SetActive(item.belong == 1);
            // The icon string may list several entries separated by commas or semicolons. Empty
            // entries are dropped, and each remaining one is requested as an animation frame.
            string[] iconList = item.icon.Split(new char[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string icon in iconList)
            {
                FileManager.getInstance().LoadSprite(shop_id, icon, true, onSpriteCreated);
            }
        }
        else
        {
            // An unknown model hides the spinner, and the name and picture are left as they were.
            loading.SetActive(false);
        }
    }

    private void onSpriteCreated(long pid, Sprite sprite)
    {
        // Results tagged with a different shop id are ignored, which drops loads started before
        // the tile was given another shop.
        if (pid == shop_id)
        {
            loading.SetActive(false);
            animation.AddFrame(sprite);
        }
    }
    private void onTextureLoaded(long pid, Texture2D texture)
    {
        if (pid == shop_id)
        {
            loading.SetActive(false);

            animation.AddFrame(texture);
        }
    }

    private void enterShop()
    {
        if(onClick != null)
        {
            onClick(shop_id);
        }
    }

    /// <summary>
    /// Reapplies the same overlay priority as SetInfo from the manager's current data; an unknown
    /// id changes nothing.
    /// </summary>
    public void UpdateStatus()
    {
        ShopInfo info = ShopManager.getInstance()[shop_id];
        if (info != null)
        {
            soldout.SetActive(info.Soldout);
            repair.SetActive(!info.Soldout && info.Repair);
            busy.SetActive(!info.Soldout && !info.Repair && info.Busy);
            newItem.SetActive(info.NewItem && !info.Creative);
            creative.SetActive(info.Creative);
        }
    }

    private void onStatusUpdate(long index)
    {
        if(this.shop_id != index)
        {
            return;
        }

        UpdateStatus();
    }
}
