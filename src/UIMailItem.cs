/*
 * A mail list row that shows the title, raises onClick with its mail number, and picks a new or
 * normal background, redoing it whenever MailManager reports a change to the same mail.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMailItem : UIView
{
    [SerializeField]
    private ExtButton btn;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Sprite newSprite;
    [SerializeField]
    private Sprite normalSprite;
    [SerializeField]
    private Image background;

    public event Action<long> onClick = delegate (long mailid) {  };

    private long mailid;

    protected override void onCreate()
    {
        SingletonBehaviour<MailManager>.getInstance().mailChanged += OnStatusChanged;

        base.onCreate();
        btn.onClick.AddListener(() => onClick(mailid));
    }

    protected override void onDestroy()
    {
        SingletonBehaviour<MailManager>.getInstance().mailChanged -= OnStatusChanged;

        base.onDestroy();
    }

    private void OnStatusChanged(MailHead mail)
    {
        // Events for other mails are ignored; the normal sprite is used only when isnew plus
        // attach is zero, so isnew 0 with attach 1 still looks new.
        if(mail.no == mailid)
            background.sprite = (mail.isnew + mail.attach) == 0 ? normalSprite : newSprite;
    }

    public void SetInfo(MailHead mail)
    {
        mailid = mail.no;
        title.text = mail.title;
        background.sprite = (mail.isnew + mail.attach) == 0 ? normalSprite : newSprite;
    }
}
