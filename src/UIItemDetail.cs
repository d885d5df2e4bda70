/*
 * An item detail popup whose SetInfo fills the material, length and width labels with fixed
 * prefixes and the description as given; it does not show the popup, so callers pair it with Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIItemDetail : UIView
{
    [SerializeField]
    private Text material;
    [SerializeField]
    private Text length;
    [SerializeField]
    private Text width;
    [SerializeField]
    private Text desc;
    [SerializeField]
    private Button close;

    protected override void onCreate()
    {
        base.onCreate();
    }

    /// <summary>
    /// The close button keeps one Hide listener however often SetInfo is called.
    /// </summary>
    public void SetInfo(string material, string length, string width, string desc)
    {
        // Values are inserted as given, so an empty string leaves just the prefix.
        this.material.text = string.Format("材质：{0}", material);
        this.length.text = string.Format("长：{0}", length);
        this.width.text = string.Format("宽：{0}", width);
        this.desc.text = desc;

        close.onClick.RemoveListener(Hide);
        close.onClick.AddListener(Hide);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
