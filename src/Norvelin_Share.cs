/*
 * Share dialog whose three buttons each raise their own event: WeChat chat, WeChat moments, or
 * cancel; the sharing itself happens in whoever subscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Share : MonoBehaviour
{
    /// <summary>
    /// Empty default delegates let the buttons be clicked before anything subscribes without
    /// throwing.
    /// </summary>
    public event Action onWxShareMsg       = delegate {};
    public event Action onWxShareTimeline  = delegate {};
    public event Action onShareCancel      = delegate {};
    
    [SerializeField]
    private Button close;
    [SerializeField]
    private Button wxShareMsg;
    [SerializeField]
    private Button wxShareTimeline;

    private void Awake()
    {
        close.onClick.AddListener(OnShareCancel);
        wxShareMsg.onClick.AddListener(OnWXShareMsg);
        wxShareTimeline.onClick.AddListener(OnWXShareTimeline);
    }
    
    private void OnShareCancel()
    {
        onShareCancel();
    }

    private void OnWXShareMsg()
    {
        onWxShareMsg();
    }

    private void OnWXShareTimeline()
    {
        onWxShareTimeline();
    }
    
    /// <summary>
    /// Show and Hide only toggle the GameObject; nothing is reset between openings.
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
