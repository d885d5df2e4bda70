/*
 * Holds the user's cart of dolls keyed by doll number, a selection of numbers to ship, and a list
 * of newly arrived doll numbers saved as JSON in cart.cache under Path. The cart is filled by an
 * HTTP request on each login and grows as TCP messages report dolls caught, bought, exchanged or
 * drawn. Each such doll is also marked new and the cache is rewritten. Reading the cart through
 * GetItems clears the new marks. DistributeDolls ships the selection to the current address and
 * turns each shipped doll into an order.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TcpMessage;

public class CartManager : SingletonBehaviour<CartManager>, IDataManager
{
    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    private Dictionary<long, CartData> cart = new Dictionary<long, CartData>();
    private List<long> selection = new List<long>();

    /// <summary>
    /// Numbers of dolls not yet seen in the cart; HasNewDoll reports whether any remain.
    /// </summary>
    private List<long> newDolls = new List<long>();
    
    /// <summary>
    /// Orders by doll number with nulls first; DESCEND reverses both.
    /// </summary>
    public static System.Comparison<CartData> ASCEND = (CartData v1, CartData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;
            return -1;
        }

        if (v2 == null) return 1;

        if (v1.NO > v2.NO)
        {
            return 1;
        }
        else if (v1.NO == v2.NO)
        {
            return 0;
        }

        return -1;
    };
    public static System.Comparison<CartData> DESCEND = (CartData v1, CartData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;
            return 1;
        }

        if (v2 == null) return -1;

        if (v1.NO > v2.NO)
        {
            return -1;
        }
        else if (v1.NO == v2.NO)
        {
            return 0;
        }

        return 1;
    };

    public List<long> Selection { get { return selection; } }

    public CartData this[long idx]
    {
        get
        {
            CartData data = null;
            cart.TryGetValue(idx, out data);

            return data;
        }
    }

    public List<CartData> GetItems(Comparison<CartData> comparison)
    {
        // Reading the list counts as seeing the new dolls: the marks are cleared and the empty
        // list is saved before the copy is sorted.
        newDolls.Clear();
        SaveCache();

        List<CartData> list = new List<CartData>();
        foreach (KeyValuePair<long, CartData> pair in cart)
        {
            list.Add(pair.Value);
        }

        list.Sort(comparison);
        return list;
    }

    public int SelectCount{ get { return selection.Count; } }

    public bool HasNewDoll
    {
        get { return newDolls.Count > 0; }
    }

    #region manager
    private void LoadCache()
    {
        // The cache file sits under Path and holds a JSON array of doll numbers.
        var file = new System.IO.FileInfo(Path + "//" + "cart.cache");
        if (file.Exists)
        {
            var reader = file.OpenText();
            var buffer = reader.ReadToEnd();
            // A cache that fails to parse is logged as a warning and ignored; parsed numbers are
            // appended to newDolls.
            try
            {
                long[] array = JsonMapper.ToObject<long[]>(buffer);
                if (array != null) newDolls.AddRange(array);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.Message);
            }
            reader.Close();
            reader.Dispose();
        }
    }
    private void SaveCache()
    {
        var folder = new System.IO.DirectoryInfo(Path);
        // Creates the folder on first save. CreateText overwrites the whole file with the current
        // list each time.
        if (!folder.Exists) folder.Create();

        var file = new System.IO.FileInfo(Path + "//" + "cart.cache");
        var writer = file.CreateText();
        writer.WriteLine(JsonMapper.ToJson(newDolls));
        writer.Close();
        writer.Dispose();
    }
    #endregion

    protected override void Awake()
    {
        // The cache is read before the message handlers are registered, so numbers saved earlier
        // are already in newDolls when new ones are added.
        this.LoadCache();

        AccountManager.onLogin += LoadData;

        ResponsePack<RecvAccumulateExchage>.callBack += OnRecvAccumulateExchange;

        ResponsePack<RecvBuyDoll>.callBack += OnRecvBuyDoll;

        ResponsePack<RecvPlayCatchDoll>.callBack += OnPlayCatchDoll;
        ResponsePack<RecvDrawAttach>.callBack += OnDrawAttach;

        ResponsePack<RecvExchange>.callBack += OnRecvExchange;
        base.Awake();
    }


    /// <summary>
    /// Handlers are appended, and UpdateCartData fires each once and then drops them. cart is
    /// emptied before the request.
    /// </summary>
    public void LoadData(System.Action loadStart, System.Action loadEnd)
    {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;

        // The selection goes with the cart it was made in.
        selection.Clear();
        cart.Clear();
        StartCoroutine(UpdateCartData());
    }


    /// <summary>
    /// Returns the selection size after the change, and selecting an id twice keeps one entry. For
    /// example, selecting 5, 5, 8 and then deselecting 5 returns 1.
    /// </summary>
    public int SelectItem(long id, bool selected)
    {
        if (!selected)
        {
            selection.Remove(id);
        }
        else
        {
            if (!selection.Contains(id))
                selection.Add(id);
        }

        return selection.Count;
    }
    public bool isSelected(long id)
    {
        return selection.Contains(id);
    }

    private IEnumerator UpdateCartData()
    {
        loadStart();
        // Dropping the start handlers after one call keeps later loads from firing them again.
        loadStart = () => { };
        yield return null;

        HttpMessage.CartDataRequest
            req = new HttpMessage.CartDataRequest();

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.CartDataResult>(req, result =>
        {
            // On error the cart stays empty from LoadData's clear, and loadEnd still fires.
            if (result.errcode == 0)
            {
                foreach (CartData data in result.dollsinfo)
                {
                    AddItem(data);
                }
            }
            loadEnd();
            loadEnd = () => { };
        });
    }


    public void DistributeDolls(System.Action<HttpMessage.DistributionResult> callback)
    {
        HttpMessage.DistributionRequest
            req = new HttpMessage.DistributionRequest();

        // Sends the selected numbers and the address from AddressManager.CurrentID, which is -1
        // when no address is held.
        req.dollsinfo.AddRange(selection);
        req.no = AddressManager.getInstance().CurrentID;

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.DistributionResult>(req, result =>
        {
            OnDistributeDolls(result);

            if (callback != null) callback(result);
        });
    }
    private void OnDistributeDolls(HttpMessage.DistributionResult result)
    {
        if (result.errcode == 0)
        {
            // For each shipped doll still in the cart, builds an order from the shipment fields in
            // the result plus the doll's number, time and id. The order goes to OrderManager and
            // the doll leaves the cart.
            foreach (HttpMessage.DistributionResult.Doll doll in result.dolls)
            {
                var info = default(CartData);
                if (cart.TryGetValue(doll.no, out info))
                { 
                    var order = new OrderData();

                    order.PARCEL = result.distrino;
                    order.name = result.name;
                    order.phone = result.phone;
                    order.address = result.address;
                    order.zipcode = result.zipcode;

                    order.SENDTIME = result.sendtime;

                    order.NO = info.NO;
                    order.TIME = info.TIME;
                    order.ID = info.ID;

                    OrderManager.getInstance().AddOrder(order);
                    cart.Remove(doll.no);
                }

                // The doll is dropped from the selection even when the cart no longer held it.
                selection.Remove(doll.no);
            }
        }
        else
        {
            MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.errcode), new Color(.4F, .4F, .4F, .4F));
        }
    }




    public void AddItem(long id, long item, int count)
    {
        // Creates an entry stamped with the current local time; an existing number is replaced.
        CartData info = new CartData() { NO = id, ID = item, TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
        AddItem(info);
    }
    private void AddItem(CartData data)
    {
        // Upsert by doll number.
        if (!cart.ContainsKey(data.NO))
        {
            cart.Add(data.NO, data);
        }
        else
        {
            cart[data.NO] = data;
        }
    }

    private void OnRecvAccumulateExchange(RecvAccumulateExchage result)
    {
        // Only successful results whose item_id is above 2 add a doll.
        if (result.result == 0 && result.item_id > 2)
        {
            CartData info = new CartData();
            info.TIME = result.date;
            info.NO = result.dollid;
            info.ID = result.item_id;
            AddItem(info);
            newDolls.Add(info.NO);
            SaveCache();
        }
    }
    
    private void OnRecvBuyDoll(RecvBuyDoll result)
    {
        if (result.result == 0)
        {
            CartData info = new CartData();
            info.NO = result.id;
            info.ID = result.model;
            info.TIME = result.date;
            AddItem(info);
            newDolls.Add(info.NO);
            SaveCache();
        }
    }
    
    private void OnPlayCatchDoll(RecvPlayCatchDoll result)
    {
        // Adds a doll and marks it new for each message received.
        CartData info = new CartData();
        info.ID = result.model;
        info.NO = result.id;
        info.TIME = result.date;
        AddItem(info);
        newDolls.Add(info.NO);
        SaveCache();
    }
    private void OnDrawAttach(RecvDrawAttach result)
    {
        if (result.result == 0 && result.dollid != null && result.itemid != null)
        {
            // Pairs dollid[i] with itemid[i] up to the length of the shorter array, so 3 doll ids
            // and 2 item ids add 2 dolls. The cache is saved after each one.
            for (int i = 0; i < result.dollid.Length && i < result.itemid.Length; i++)
            {
                CartData info = new CartData();
                info.NO = result.dollid[i];
                info.ID = result.itemid[i];
                info.TIME = result.date;
                AddItem(info);
                newDolls.Add(info.NO);
                SaveCache();
            }
        }
    }
    private void OnRecvExchange(RecvExchange result)
    {
        // Needs a successful result and nonzero doll and item ids; the entry is stamped with local
        // time.
        if (result.result == 0 && result.dollid != 0 && result.itemid != 0)
        {
            CartData info = new CartData();
            info.NO = result.dollid;
            info.ID = result.itemid;
            info.TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            AddItem(info);
            newDolls.Add(info.NO);
            SaveCache();
        }
    }
}
