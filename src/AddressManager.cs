/*
 * Keeps the signed-in user's shipping addresses in a dictionary keyed by address number. The list
 * is filled from an address-list request on each login, then patched locally after add and remove
 * requests succeed. The default address is always derived as the highest number held, and a
 * separate selection can override it. CurrentID and CurrentAddress resolve the selection first,
 * then the default, then -1 or null. LoadData appends caller handlers to the two load events, and
 * the load coroutine fires each once and then drops them, so each caller hears one start and one
 * end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class AddressManager : SingletonBehaviour<AddressManager>, IDataManager
{
    public event System.Action loadStart = () => { };
    public event System.Action loadEnd = () => { };

    /// <summary>
    /// Replaced by the server's limit on each successful load; stays 1 until then.
    /// </summary>
    private int limit = 1;
    private Dictionary<long, AddressData> addrs = new Dictionary<long, AddressData>();

    /// <summary>
    /// Orders by address number with nulls first, so numbers 5, 2, 9 sort to 2, 5, 9; DESCEND
    /// reverses both, putting larger numbers and then nulls last.
    /// </summary>
    public static System.Comparison<AddressData> ASCEND = (AddressData v1, AddressData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;
            return -1;
        }

        if (v2 == null) return 1;

        if (v1.no > v2.no)
        {
            return 1;
        }
        else if (v1.no == v2.no)
        {
            return 0;
        }

        return -1;
    };
    public static System.Comparison<AddressData> DESCEND = (AddressData v1, AddressData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;
            return 1;
        }

        if (v2 == null) return -1;

        if (v1.no > v2.no)
        {
            return -1;
        }
        else if (v1.no == v2.no)
        {
            return 0;
        }

        return 1;
    };


    private long selectedId = -1;//当前选中的收件人（用于提交订单）
    private long defaultId = -1;//默认收件人（用于显示）

    public int Limit { get { return limit; } }
    public int Count { get { return addrs.Count; } }

    public AddressData this[long idx]
    {
        get
        {
            AddressData data = null;
            addrs.TryGetValue(idx, out data);

            return data;
        }
    }

    /// <summary>
    /// Returns -1 once the default number is no longer in addrs, so callers never get an id that
    /// the indexer cannot resolve.
    /// </summary>
    public long DefaultID
    {
        get
        {
            if (addrs.ContainsKey(defaultId)) return defaultId;
            return -1;
        }
    }
    public AddressData DefaultAddress
    {
        get
        {
            if (addrs.ContainsKey(defaultId)) return addrs[defaultId];
            return null;
        }
    }
    /// <summary>
    /// Copies the values into a new list before sorting, so callers can reorder the result without
    /// touching addrs.
    /// </summary>
    public List<AddressData> GetItems(System.Comparison<AddressData> comparison)
    {
        List<AddressData> list = new List<AddressData>();
        foreach (KeyValuePair<long, AddressData> pair in addrs)
        {
            list.Add(pair.Value);
        }

        list.Sort(comparison);
        return list;
    }
    /// <summary>
    /// Falls back in order: a selection still held, then the default, then -1. With selection 4 not
    /// held and default 9 held, the result is 9.
    /// </summary>
    public long CurrentID
    {
        get
        {
            if (addrs.ContainsKey(selectedId)) return selectedId;
            if (addrs.ContainsKey(defaultId)) return defaultId;
            return -1;
        }
    }

    public AddressData CurrentAddress
    {
        get
        {
            AddressData data = null;
            long id = CurrentID;
            addrs.TryGetValue(id, out data);

            return data;
        }
    }

    /// <summary>
    /// Hooks LoadData to the login event so every login reloads the address list.
    /// </summary>
    protected override void Awake()
    {
		AccountManager.onLogin += LoadData;
        base.Awake();
    }
    /// <summary>
    /// Ids not currently held are ignored, leaving the earlier selection in place.
    /// </summary>
    public void SelectAddress(long id)
    {
        if (addrs.ContainsKey(id))
        {
            selectedId = id;
        }
    }



    /// <summary>
    /// Handlers are added to the events, not swapped in. addrs is emptied before the request, so
    /// lookups return nothing until the response arrives.
    /// </summary>
    public void LoadData(System.Action loadStart, System.Action loadEnd)
    {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;

        addrs.Clear();
        StartCoroutine(UpdateAddressData());
    }

    private IEnumerator UpdateAddressData()
    {
        loadStart();
        // Resetting the event to an empty delegate drops the handlers just run, so a later load
        // does not fire them again.
        loadStart = () => { };
        // Waits one frame before the request is sent.
        yield return null;

        HttpMessage.AddressListRequest
            req = new HttpMessage.AddressListRequest();

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.AddressListResult>(req, result =>
        {
            if (result.errcode == 0)
            {
                limit = result.limit;
                // The default is recomputed as the highest number in the response: numbers 3, 7, 5
                // give 7, and an empty list leaves -1.
                defaultId = -1;
                foreach (AddressData address in result.result)
                {
                    // Set, not added: two loads in flight may both answer after the one clear.
                    addrs[address.no] = address;

                    defaultId = System.Math.Max(defaultId, address.no);
                }
            }
            // An error response ends the load too.
            loadEnd();
            // Drops the end handlers after one call, matching what was done for loadStart.
            loadEnd = () => { };
        });

    }


    /// <summary>
    /// 添加收件人
    /// </summary>
    public void AddAddress(string userName, string tel, string province, string city, string zipCode, string addr, System.Action<HttpMessage.AddAddressResult> callback)
    {
        HttpMessage.AddAddressRequest
            req = new HttpMessage.AddAddressRequest();

        req.name = userName;
        req.phone = tel;
        // Province, city and street are joined with hyphens, so "P", "C", "S" is sent as "P-C-S";
        // zipCode is sent in its own field.
        req.address = province + "-" + city + "-" + addr;
        req.zipcode = zipCode;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.AddAddressResult>(req, result =>
        {
            // Local state is updated before the caller's callback runs, so the callback already
            // sees the new address.
            OnAddAddressResponse(result);

            if (callback != null) callback(result);
        });
    }
    private void OnAddAddressResponse(HttpMessage.AddAddressResult result)
    {
        if (result.errcode == 0)
        {
            AddressData data = new AddressData();

            data.no = result.no;
            data.name = result.name;
            data.phone = result.phone;
            data.zipcode = result.zipcode;
            data.address = result.address;

            // Dictionary.Add requires the returned number to be absent from addrs. The new address
            // becomes the default when its number exceeds the current one.
            addrs.Add(data.no, data);
            defaultId = System.Math.Max(defaultId, data.no);
        }
    }

    public void RemoveAddress(long no, System.Action<HttpMessage.RemoveAddressResult> callback)
    {
        HttpMessage.RemoveAddressRequest
            req = new HttpMessage.RemoveAddressRequest();

        req.no = no;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.RemoveAddressResult>(req, result =>
        {
            OnRemoveAddressResponse(result);

            if (callback != null) callback(result);
        });
    }
    private void OnRemoveAddressResponse(HttpMessage.RemoveAddressResult result)
    {
        if (result.errcode == 0)
        {
            addrs.Remove(result.no);

            // A removed selection falls back to -1, so CurrentID then resolves to the default.
            if (selectedId == result.no) selectedId = -1;
            if (defaultId == result.no)
            {
                defaultId = -1;
                // When the default is removed, the highest remaining number takes over, or -1 if
                // nothing is left.
                foreach (KeyValuePair<long, AddressData> d in addrs)
                {
                    defaultId = System.Math.Max(defaultId, d.Key);
                }
            }
        }

    }
}
