/*
 * Stores one MailHead per mail number. The list request rebuilds that dictionary only when it
 * succeeds. The read reply and the attachment push change those same heads in place, so any list
 * from GetItems or any head from the indexer shows the change, and mailChanged hands listeners the
 * edited head.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The mail box (/listmsg.php after login); reading a mail (/readmsg.php) clears its new mark and
/// collecting its attachments (TCP 1023) clears their mark, each raising mailChanged.
/// </summary>
public class MailManager : SingletonBehaviour<MailManager>, IDataManager
{
    /// <summary>
    /// It starts with an empty handler, so ReadMail and onDrawAttach can raise it without a null
    /// check.
    /// </summary>
    public event Action<MailHead> mailChanged = delegate { };

    /// <summary>
    /// Sorts by mail number, highest first; for example, numbers 3, 7, 5 come out as 7, 5, 3.
    /// </summary>
    public static Comparison<MailHead> DESCEND = (MailHead v1, MailHead v2) => v2.no.CompareTo(v1.no);

    private Dictionary<long, MailHead> mails = new Dictionary<long, MailHead>();

    /// <summary>
    /// Returns null for an unknown number instead of throwing, and ReadMail and onDrawAttach use
    /// that to skip mails not in the box.
    /// </summary>
    public MailHead this[long no]
    {
        get
        {
            MailHead mail = null;
            mails.TryGetValue(no, out mail);
            return mail;
        }
    }

    public List<MailHead> GetItems(Comparison<MailHead> comparison)
    {
        // Sorting a new list leaves the dictionary untouched, but the heads inside are the stored
        // ones.
        List<MailHead> list = new List<MailHead>(mails.Values);
        list.Sort(comparison);
        return list;
    }

    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;
        ResponsePack<TcpMessage.RecvDrawAttach>.callBack += onDrawAttach;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        loadStart();
        // On an error code or a null list the old box is kept; loadEnd runs either way, so the
        // loading bar still finishes.
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.MailListResult>(new HttpMessage.MailListRequest(), (result) =>
        {
            if (result.errcode == 0 && result.list != null)
            {
                mails.Clear();
                foreach (MailHead mail in result.list)
                    mails[mail.no] = mail;
            }
            loadEnd();
        });
    }

    public void ReadMail(long mailid, Action<HttpMessage.MailDataResult> callback)
    {
        HttpMessage.MailDataRequest req = new HttpMessage.MailDataRequest();
        req.no = mailid;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.MailDataResult>(req, (result) =>
        {
            // The mail is looked up when the reply arrives, so one dropped by a reload in between
            // is skipped, yet the callback still gets the result.
            MailHead mail = this[mailid];
            if (result.errcode == 0 && mail != null)
            {
                mail.isnew = 0;
                mailChanged(mail);
            }
            callback(result);
        });
    }

    void onDrawAttach(TcpMessage.RecvDrawAttach result)
    {
        long no;
        // The push carries the number as text, so a non-numeric number or an unknown mail is
        // ignored.
        if (result.result == 0 && long.TryParse(result.no, out no) && this[no] != null)
        {
            this[no].attach = 0;
            mailChanged(this[no]);
        }
    }
}
