/*
 * Loads the purchasable items after login, keyed by pid, and asks the server for an order ID when
 * a known item is bought. LoadData adds the caller's callbacks to the loadStart and loadEnd
 * events, clears the store and starts UpdateItems. UpdateItems fires loadStart, waits a frame,
 * sends the list request and fires loadEnd on the answer, adding items only when errcode is zero.
 * GetItems returns a sorted copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PayItemManager : SingletonBehaviour<PayItemManager>, IDataManager
{
    public static Comparison<PayItem> ASCEND = (PayItem v1, PayItem v2) =>
    {
        if (v1 == null) { if (v2 == null) return 0; return -1; }
        if (v2 == null) return 1;
        // Items with a nonzero flag go before items with flag zero. When both are flagged, a flag
        // of 1 is checked on v1 and then on v2, and only after that does price decide, cheapest
        // first. Null items sort first.
        if (v1.flag != 0 && v2.flag == 0) return -1;
        if (v1.flag == 0 && v2.flag != 0) return 1; 
        if (v1.flag == 1) return -1;
        if (v2.flag == 1) return 1;
        if (v1.price > v2.price) return 1;
        if (v1.price == v2.price) return 0;
        return -1;
    };
    public static Comparison<PayItem> DESCEND = (PayItem v1, PayItem v2) =>
    {
        if (v1 == null) { if (v2 == null) return 0; return 1; }
        if (v2 == null) return -1;

        // Flag handling matches ASCEND; only the price order is reversed, dearest first, and null
        // items sort last.
        if (v1.flag != 0 && v2.flag == 0) return -1;
        if (v1.flag == 0 && v2.flag != 0) return 1;
        if (v1.flag == 1) return -1;
        if (v2.flag == 1) return 1;
        if (v1.price > v2.price) return -1;
        if (v1.price == v2.price) return 0;
        return 1;
    };
    private Dictionary<long, PayItem> items = new Dictionary<long, PayItem>();

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    protected override void Awake()
    {
        // Hooked to Login.onLogin, not to the AccountManager.onLogin that the other data managers
        // here use.
        Login.onLogin += LoadData;
        base.Awake();
    }
    
    public PayItem this[long idx]
    {
        get
        {
            PayItem item;
            items.TryGetValue(idx, out item);
            return item;
        }
    }

    public List<PayItem> GetItems(Comparison<PayItem> comparison)
    {
        List<PayItem> list = new List<PayItem>();
        foreach (KeyValuePair<long, PayItem> entry in items)
        {
            list.Add(entry.Value);
        }
        list.Sort(comparison);
        return list;
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;
        items.Clear();
        StartCoroutine(UpdateItems());
    }

    IEnumerator UpdateItems()
    {
        loadStart();
        // Clearing the event after firing means the callbacks added by LoadData are called once;
        // loadEnd below is reset the same way.
        loadStart = () => { };
        yield return null;

        HttpMessage.NorvelinPayItemListRequest req = new HttpMessage.NorvelinPayItemListRequest();
        req.version = "1";
        HttpRequest.getInstance().Request<HttpMessage.PayItemListResult>(req,
        (HttpMessage.PayItemListResult result) =>
        {
            if (result.errcode == 0)
            {
                foreach (PayItem item in result.list)
                {
                    AddItem(item);
                }
            }
            loadEnd();
            loadEnd = () => {};
        });
    }

    void AddItem(PayItem info)
    {
        if (items.ContainsKey(info.pid))
        {
            // A repeated pid replaces the earlier item, so the last one in the list wins.
            items[info.pid] = info;
        }
        else
        {
            items.Add(info.pid, info);
        }
    }

    public void RequestOrderID(long pid, int num, Action<HttpMessage.NorvelinPayOrderResult> callback)
    {
        // An unknown pid sends nothing, and the callback is never called.
        if (items.ContainsKey(pid))
        {
            HttpMessage.NorvelinPayOrderRequest req = new HttpMessage.NorvelinPayOrderRequest();
            req.pid = pid;
            req.num = num;
            HttpRequest.getInstance().Request<HttpMessage.NorvelinPayOrderResult>(req, callback);
        }
    }

}
