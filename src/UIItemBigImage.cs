/*
 * A full-view image popup: SetInfo swaps in the sprite and activates the object, and the close
 * button deactivates it through Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIItemBigImage : UIView
{
    [SerializeField]
    private Image img;
    [SerializeField]
    private Button close;

    protected override void onCreate()
    {
        base.onCreate();
        close.onClick.AddListener(Hide);
    }

    public void SetInfo(Sprite sprite)
    {
        img.sprite = sprite;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
