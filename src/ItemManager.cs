using System;
using System.Collections.Generic;

/// <summary>
/// The item catalogue (/listdoll.php, read page by page after login). Items 1 to 3 are the
/// account's currencies: coins, free plays and points.
/// </summary>
public class ItemManager : SingletonBehaviour<ItemManager>, IDataManager
{
    public const long MONEY = 1;
    public const long TICKET = 2;
    public const long POINT = 3;

    private Dictionary<long, ItemInfo> items = new Dictionary<long, ItemInfo>();
    private string version = string.Empty;

    public ItemInfo this[long id]
    {
        get
        {
            ItemInfo item = null;
            items.TryGetValue(id, out item);
            return item;
        }
    }

    public string getItemName(long id)
    {
        ItemInfo item = this[id];
        return item != null ? item.name : string.Empty;
    }

    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;
        base.Awake();
    }

    public void LoadData(Action loadStart = null, Action loadEnd = null)
    {
        if (loadStart != null)
            loadStart();
        LoadPage(0, new Dictionary<long, ItemInfo>(), loadEnd);
    }

    /// <summary>
    /// Pages are asked for until the server's row count is reached or a page comes back empty;
    /// the catalogue is replaced only once every page has arrived.
    /// </summary>
    private void LoadPage(int pageNo, Dictionary<long, ItemInfo> loaded, Action loadEnd)
    {
        HttpMessage.ItemListRequest req = new HttpMessage.ItemListRequest();
        req.pageNo = pageNo;
        req.localVer = version;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.ItemListResult>(req, (result) =>
        {
            if (result.errcode == 0 && result.list != null && result.list.Length > 0)
            {
                foreach (ItemInfo item in result.list)
                    loaded[item.id] = item;
                if (loaded.Count < result.rownums)
                {
                    LoadPage(pageNo + 1, loaded, loadEnd);
                    return;
                }
                version = result.serverver;
            }
            if (loaded.Count > 0)
                items = loaded;
            if (loadEnd != null)
                loadEnd();
        });
    }
}
