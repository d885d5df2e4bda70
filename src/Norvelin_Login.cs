/*
 * Phone-and-password login form that reports a submit through onLogin with the auto-login toggle
 * state, and a close through onLoginCancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Login : MonoBehaviour
{
    public event Action<long, string, bool> onLogin = delegate {};
    public event Action<string, bool> onWxLogin = delegate {};
    public event Action onLoginCancel               = delegate {};

    [SerializeField]
    private InputField mobilePhone;
    [SerializeField]
    private InputField passwd;
    [SerializeField]
    private Toggle autoLogin;
    [SerializeField]
    private Button logon;
    [SerializeField]
    private Button close;

    private void Awake()
    {
        logon.onClick.AddListener(OnLogin);
        close.onClick.AddListener(OnLoginCancel);
    }
    
    private void OnLoginCancel()
    {
        onLoginCancel();
    }

    private void OnLogin()
    {
        long mobilephone = 0L;
        // If the phone text is not a valid long, e.g. empty or containing letters, the click is
        // ignored; the password is passed on even when empty.
        if (long.TryParse(mobilePhone.text, out mobilephone))
        {
            onLogin(mobilephone, passwd.text, autoLogin.isOn);
        }
    }

    public void Show(bool autoLogin)
    {
        // Show clears both fields but sets the toggle from the caller's value.
        mobilePhone.text = string.Empty;
        passwd.text      = string.Empty;
        this.autoLogin.isOn = autoLogin;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
