/*
 * Holds the accumulate items keyed by id, reloads them from the server on each login and hands
 * them out sorted. LoadData signals a load start, clears the items and sends a list request. The
 * reply handler fills the dictionary and signals the load end. The start and end delegates passed
 * to LoadData are each called once and then dropped, so every load pairs one start with one end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AccumulateManager : SingletonBehaviour<AccumulateManager>, IDataManager {
    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    /// <summary>
    /// Nulls come first, then flag 0 items ahead of flagged ones, then lower cost_points, then
    /// lower id. Example: {flag 0, cost 50}, {flag 0, cost 20}, {flag 1, cost 5} sort as cost 20,
    /// cost 50, then the flagged cost 5.
    /// </summary>
    public static Comparison<AccumulateItem> ASCEND = (AccumulateItem v1, AccumulateItem v2) => {
        if (v1 == null) {
            if (v2 == null) {
                return 0;
            }
            return -1;
        }else if (v2 == null) {
            return 1;
        }
        if (v1.flag != 0 && v2.flag == 0) {
            return 1;
        }else if(v1.flag == 0 && v2.flag != 0) {
            return -1;
        }
        if (v1.cost_points > v2.cost_points) {
            return 1;
        } else if (v1.cost_points < v2.cost_points) {
            return -1;
        }
        if (v1.id > v2.id) {
            return 1;
        } else if(v1.id == v2.id) {
            return 0;
        }
        return -1;
    };

    /// <summary>
    /// Nulls go last and flag 0 items still come ahead of flagged ones; within each group
    /// cost_points, then id, run from high to low.
    /// </summary>
    public static Comparison<AccumulateItem> DESCEND = (AccumulateItem v1, AccumulateItem v2) => {
        if (v1 == null) {
            if (v2 == null) {
                return 0;
            }
            return 1;
        }else if (v2 == null) {
            return -1;
        }
        
        if (v1.flag != 0 && v2.flag == 0) {
            return 1;
        }else if(v1.flag == 0 && v2.flag != 0) {
            return -1;
        }
        if (v1.cost_points > v2.cost_points) {
            return -1;
        } else if (v1.cost_points < v2.cost_points) {
            return 1;
        }
        if (v1.id > v2.id) {
            return -1;
        } else if(v1.id == v2.id) {
            return 0;
        }
        return 1;
    };

    private Dictionary<Int64, AccumulateItem> items = new Dictionary<Int64, AccumulateItem>();

    /// <summary>
    /// An unknown id gives null, and so does every id while a reload is pending, because
    /// UpdateAccumulateData empties the map.
    /// </summary>
    public AccumulateItem this[Int64 idx] {
        get {
            AccumulateItem item = null;
            items.TryGetValue(idx, out item);
            return item;
        }
    }

    public List<AccumulateItem> GetItems(Comparison<AccumulateItem> comparison) {
        List<AccumulateItem> list = new List<AccumulateItem>();
        foreach (var pair in items) {
            list.Add(pair.Value);
        }
        list.Sort(comparison);
        return list;
    }

    protected override void Awake() {
        Login.onLogin += LoadData;
        ResponsePack<TcpMessage.RecvAccumulateList>.callBack += this.OnUpdateAccumulateList;
        base.Awake();
    }
    
    public void LoadData(Action loadStart, Action loadEnd) {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;
        this.loadStart();
        // Replacing the event after firing it keeps the next LoadData from calling these start
        // handlers again.
        this.loadStart = () => { };
        UpdateAccumulateData();
    }
    
    private void UpdateAccumulateData() {
        items.Clear();
        TcpMessage.AccumulateListRequest req = new TcpMessage.AccumulateListRequest();
        SingletonBehaviour<TcpRequest>.getInstance().Send(req);
    }

    private void OnUpdateAccumulateList(TcpMessage.RecvAccumulateList result) {
        if (result.result == 0) {
            if (result.list != null) {
                foreach (AccumulateItem item in result.list) {
                    // Dictionary.Add throws if one reply repeats an id.
                    items.Add(item.id, item);
                }
            }
        }
        // A failed reply ends the load too, so the matching loadStart gets its end.
        loadEnd();
        loadEnd = () => { };
    }
}
