/*
 * Collects a phone number, verification code and new password, and raises onVerification or
 * onChangePassword once the input passes its checks; the subscriber does the actual request.
 * Fields are cleared on Awake and again on every Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_ChangePwd : MonoBehaviour
{
    /// <summary>
    /// Arguments arrive as phone, password, then code.
    /// </summary>
    public event Action<long, string, string> onChangePassword = delegate {};
    public event Action<long> onVerification                   = delegate {};
    
    [SerializeField]
    private Button verification;
    [SerializeField]
    private Button changePwd;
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

        verification.onClick.AddListener(OnGetVerification);
        changePwd.onClick.AddListener(OnChangePassword);
    }
    
    private void OnGetVerification()
    {
        long mobilephone = 0L;
        // Text that does not parse as a long, such as an empty field or "138-0000", raises
        // nothing.
        if (long.TryParse(mobilePhone.text, out mobilephone))
        {
            onVerification(mobilephone);
        }
    }

    /// <summary>
    /// Checks run phone, code, password; the first failure returns silently with no message to the
    /// user.
    /// </summary>
    private void OnChangePassword()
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

        onChangePassword(mobilephone, passwd.text, code.text);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        mobilePhone.text = string.Empty;
        code.text        = string.Empty;
        passwd.text      = string.Empty;
    }
    
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
