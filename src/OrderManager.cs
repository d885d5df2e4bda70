/*
 * Loads the player's shipped orders after login and groups the returned rows by parcel number, one
 * OrderGroup per parcel. LoadData clears the store, adds the caller's callbacks to the loadStart
 * and loadEnd events and starts UpdateOrderData. That coroutine fires loadStart, waits a frame,
 * sends one request and fires loadEnd when the answer arrives. GetOrders returns a sorted copy of
 * the groups, using ASCEND or DESCEND as the comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class OrderManager : SingletonBehaviour<OrderManager>, IDataManager
{
    /// <summary>
    /// Orders groups by parcel number, smallest first, with null groups before any group; for
    /// example, parcels 30, 10, null sort to null, 10, 30.
    /// </summary>
    public static Comparison<OrderGroup> ASCEND = (OrderGroup v1, OrderGroup v2) =>
    {
        if (v1 == null) { if (v2 == null) return 0; return -1; }
        if (v2 == null) return 1;
        if (v1.PARCEL > v2.PARCEL) return 1;
        if (v1.PARCEL == v2.PARCEL) return 0;
        return -1;
    };
    /// <summary>
    /// Mirrors ASCEND: largest parcel first and null groups last, so 10, null, 30 sorts to 30, 10,
    /// null.
    /// </summary>
    public static Comparison<OrderGroup> DESCEND = (OrderGroup v1, OrderGroup v2) =>
    {
        if (v1 == null) { if (v2 == null) return 0; return 1; }
        if (v2 == null) return -1;
        if (v1.PARCEL > v2.PARCEL) return -1;
        if (v1.PARCEL == v2.PARCEL) return 0;
        return 1;
    };
    private Dictionary<long, OrderGroup> orders = new Dictionary<long,OrderGroup>();

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    public OrderGroup this[long idx]
    {
        get
        {
             OrderGroup order=null;
       
            // An unknown parcel leaves order null, so the indexer returns null instead of
            // throwing.
            orders.TryGetValue(idx, out order);
            return order;
        }
    }
    public List<OrderGroup> GetOrders(Comparison<OrderGroup> comparison)
    {
        List<OrderGroup> list = new List<OrderGroup>();
        foreach (KeyValuePair<long, OrderGroup> entry in orders)
        {
            list.Add(entry.Value);
        }
        list.Sort(comparison);
        return list;
    }
    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;
        orders.Clear();
        StartCoroutine(UpdateOrderData());
    }

    IEnumerator UpdateOrderData()
    {
        loadStart();
        // Resetting the event after firing drops the callbacks added by LoadData, so each caller
        // is told once; a later LoadData adds its own callbacks afresh.
        loadStart = () => { };
        yield return null;
        
        HttpMessage.OrderDataRequest req = new HttpMessage.OrderDataRequest();
        HttpRequest.getInstance().Request<HttpMessage.OrderDataResult>(req,
        (HttpMessage.OrderDataResult result) =>
        {
            if (result.errcode == 0)
            {
                foreach (OrderData data in result.dollsinfo)
                {
                    AddOrder(data);
                }
            }
            // A nonzero errcode ends the load too.
            loadEnd();
            // loadEnd is reset the same way. Callbacks added by another LoadData while a request
            // is pending are all fired by whichever answer comes first.
            loadEnd = () => { };
        });
    }
    public void AddOrder(OrderData data)
    {
        if (!orders.ContainsKey(data.PARCEL))
        {
            orders.Add(data.PARCEL, new OrderGroup());
        }
        // Rows with the same PARCEL land in one group, and the first row added supplies the
        // group's shared fields.
        orders[data.PARCEL].AddItem(data);
    }

    public class OrderGroup
    {
        private List<OrderData> items = new List<OrderData>();

        /// <summary>
        /// The shared fields come from the first row only; an empty group reports 0, empty strings
        /// and flag 0.
        /// </summary>
        public long PARCEL { get { return items.Count > 0 ? items[0].PARCEL : 0L; } }
        public string SENDTIME { get { return items.Count > 0 ? items[0].SENDTIME : string.Empty; } }
        public string name { get { return items.Count > 0 ? items[0].name : string.Empty; } }
        public string address { get { return items.Count > 0 ? items[0].address : string.Empty; } }
        public string phone { get { return items.Count > 0 ? items[0].phone : string.Empty; } }
        public string zipcode { get { return items.Count > 0 ? items[0].zipcode : string.Empty; } }
        public string express { get { return items.Count > 0 ? items[0].companyno : string.Empty; } }
        public int flag { get { return items.Count > 0 ? items[0].flag : 0; } }
        public Dictionary<long, int> Dolls
        {
            get
            {
                // Counts rows per doll ID; for example, rows with IDs 5, 5, 7 give {5: 2, 7: 1}. A
                // new dictionary is built on each read.
                Dictionary<long, int> dict = new Dictionary<long, int>();
                foreach (OrderData info in items)
                {
                    if (!dict.ContainsKey(info.ID))
                    {
                        dict.Add(info.ID, 0);
                    }
                    dict[info.ID]++;
                }
                return dict;
            }
        }

        public void AddItem(OrderData item)
        {
            // A row that List.Contains already finds is not added again, so it is not counted
            // twice in Dolls.
            if (items.Contains(item) == false)
            {
                items.Add(item);
            }
        }
    }
}
