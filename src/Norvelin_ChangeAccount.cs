/*
 * Shows the signed-in phone number and reports both of its buttons through a single
 * onChangeAccount event for the owner to act on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_ChangeAccount : MonoBehaviour
{
    public event Action onChangeAccount = delegate {};
    
    [SerializeField]
    private Button back;
    [SerializeField]
    private Button changeAccount;
    [SerializeField]
    private Text account;
    
    private void Awake()
    {
        changeAccount.onClick.AddListener(OnChangeAccount);
        // Back is wired to the same handler, so it also raises onChangeAccount.
        back.onClick.AddListener(OnChangeAccount);
    }

    private void OnChangeAccount()
    {
        onChangeAccount();
    }
    
    public void Show(long mobilePhone)
    {
        account.text = string.Format("用户名：{0}", mobilePhone);
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
