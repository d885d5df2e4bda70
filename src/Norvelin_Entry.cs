/*
 * Login choice screen: each button forwards to its own event, and the WeChat button appears only
 * when NorvelinSDK reports WeChat support.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Entry : MonoBehaviour
{
    /// <summary>
    /// Events start with an empty delegate so invoking them without subscribers does not throw.
    /// </summary>
    public event Action onNorveLinEntry = delegate {};
    public event Action onWechatEntry  = delegate {};
    public event Action onGuestEntry   = delegate {};
    
    public event Action onLoginCancel  = delegate {};

    [SerializeField]
    private Button norvelinEntry;
    [SerializeField]
    private Button wechatEntry;
    [SerializeField]
    private Button guestEntry;
    [SerializeField]
    private Button close;

    private void Awake()
    {
        norvelinEntry.onClick.AddListener(NorveLinEntry);
        wechatEntry.gameObject.SetActive(NorvelinSDK.getInstance().WxSupport);
        wechatEntry.onClick.AddListener(WechatEntry);
        guestEntry.onClick.AddListener(GuestEntry);
        close.onClick.AddListener(OnLoginCancel);

        // The guest button is hidden here; Show only changes whether it accepts clicks, not
        // whether it is visible.
        guestEntry.gameObject.SetActive(false);
    }

    private void OnLoginCancel()
    {
        onLoginCancel();
    }

    private void NorveLinEntry()
    {
        onNorveLinEntry();
    }

    private void WechatEntry()
    {
        // The support flag is checked again on click; when false, a confirm dialog says WeChat is
        // not installed and no event fires.
        if (NorvelinSDK.getInstance().WxSupport)
        {
            onWechatEntry();
        }
        else
        {
            MessageDialog.Show("友情提示", "本设备未安装微信客户端，无法使用微信登录功能。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
        }
    }

    private void GuestEntry()
    {
        onGuestEntry();
    }

    public void Show(bool useGuest)
    {
        guestEntry.interactable = useGuest;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
