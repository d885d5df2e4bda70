/*
 * Registration form taking phone, verification code and password plus an agreement toggle; valid
 * input raises onRegistAccount, and the code button raises onVerification with the parsed phone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Regist : MonoBehaviour
{
    /// <summary>
    /// Arguments are phone, password, code, in that order.
    /// </summary>
    public event Action<long, string, string> onRegistAccount    = delegate {};
    public event Action<long> onVerification                     = delegate {};
    
    [SerializeField]
    private Button verification;
    [SerializeField]
    private Button regist;
    [SerializeField]
    private Toggle agree;
    [SerializeField]
    private InputField mobilePhone;
    [SerializeField]
    private InputField code;
    [SerializeField]
    private InputField passwd;

    private void Awake()
    {
        mobilePhone.text = string.Empty;
        code.text        = string.Empty;
        passwd.text      = string.Empty;
        // The agreement toggle starts checked here and again on each Show.
        agree.isOn       = true;

        verification.onClick.AddListener(OnGetVerification);
        regist.onClick.AddListener(OnRegistAccount);
    }
    
    private void OnGetVerification()
    {
        long mobilephone = 0L;
        // Empty or non-numeric phone text raises nothing.
        if (long.TryParse(mobilePhone.text, out mobilephone))
        {
            onVerification(mobilephone);
        }
    }

    /// <summary>
    /// Checks go phone, code, password, agreement; any failure returns with no event and no
    /// message, so e.g. an unchecked agreement makes the button do nothing.
    /// </summary>
    private void OnRegistAccount()
    {
        long mobilephone = 0L;
        if (!long.TryParse(mobilePhone.text, out mobilephone))
        {
            return;
        }

        if (string.IsNullOrEmpty(code.text))
        {
            return;
        }
        
        if (string.IsNullOrEmpty(passwd.text))
        {
            return;
        }

        if (!agree.isOn)
        {
            return;
        }
        
        onRegistAccount(mobilephone, passwd.text, code.text);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        mobilePhone.text = string.Empty;
        code.text        = string.Empty;
        passwd.text      = string.Empty;
        agree.isOn       = true;
    }
    
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
