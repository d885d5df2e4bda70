/*
 * Payment chooser that shows a product's name and price and raises onAliPay or onWxPay with the
 * order details; the WeChat option is shown only when WeChat is supported.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Pay : MonoBehaviour
{
    /// <summary>
    /// Both pay events carry order id, product name, description and price, in that order.
    /// </summary>
    public event Action<string, string, string, string> onAliPay = delegate {};
    public event Action<string, string, string, string> onWxPay = delegate {};
    public event Action onPayCancel                 = delegate {};
    
    [SerializeField]
    private Button close;
    [SerializeField]
    private Text productName;
    [SerializeField]
    private Text cost;
    [SerializeField]
    private Button aliPay;
    [SerializeField]
    private Button wxPay;

    /// <summary>
    /// Order id and description are not displayed, so Show keeps them here for the pay handlers.
    /// </summary>
    private string orderId = string.Empty;
    private string productDescription = string.Empty;

    private void Awake()
    {
        productName.text = string.Empty;
        cost.text        = string.Empty;

        aliPay.onClick.AddListener(AliPay);
        wxPay.gameObject.SetActive(NorvelinSDK.getInstance().WxSupport);
        wxPay.onClick.AddListener(WxPay);
        close.onClick.AddListener(PayCancel);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(string sOrderId, string sProductName, string sProductDescription, string sPrice)
    {
        this.gameObject.SetActive(true);
        productName.text = sProductName;
        cost.text        = sPrice;
        orderId = sOrderId;
        productDescription = sProductDescription;
    }

    private void AliPay()
    {
        // Name and price are read back from the labels Show filled in, so they match what the user
        // saw.
        onAliPay(orderId, productName.text, productDescription, cost.text);
    }

    private void WxPay()
    {
        // Rechecked on click; without support a confirm dialog is shown and no event fires.
        if (NorvelinSDK.getInstance().WxSupport)
        {
            onWxPay(orderId, productName.text, productDescription, cost.text);
        }
        else
        {
            MessageDialog.Show("友情提示", "本设备未安装微信客户端，无法使用微信支付功能。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
        }
    }

    private void PayCancel()
    {
        onPayCancel();
    }
}
