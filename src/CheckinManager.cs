/*
 * Loads the daily check-in data over TCP after each login. LoadData clears the bonus table and
 * asks for bonuses. The bonus reply fills the table by id and then asks for status. The status
 * reply stores the sign date and seven counters and works out whether today is signed. Both
 * replies arrive through ResponsePack callbacks hooked up in Awake, and the loadStart and loadEnd
 * events carry the caller's listeners across this chain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class CheckinManager : SingletonBehaviour<CheckinManager>, IDataManager {

    string signdate = string.Empty;
    bool checkedToday = false;
    /// <summary>
    /// Seven counters filled from s0 to s6 of the status reply; TotalChecked adds all of them.
    /// </summary>
    int[] status = new int[7];
    Dictionary<long, CheckinBonus> bonus = new Dictionary<long, CheckinBonus>();

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };
    public bool isCheckedToday {
        get { return checkedToday; }
    }
    public int TotalChecked {
        get { return status[0]+status[1]+status[2]+status[3]+status[4]+status[5]+status[6]; }
    }

    public CheckinBonus getBonus(long idx) {
        CheckinBonus ret = null;
        bonus.TryGetValue(idx, out ret);
        return ret;
    }

    protected override void Awake() {
        AccountManager.onLogin += LoadData;
        ResponsePack<TcpMessage.RecvCheckinStatus>.callBack += OnRecvCheckinStatus;
        ResponsePack<TcpMessage.RecvCheckinBonus>.callBack += OnRecvCheckinBonus;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd) {
        this.loadStart += loadStart;
        this.loadEnd += loadEnd;
        this.loadStart();

        bonus.Clear();
        TcpRequest.getInstance().Send(new TcpMessage.CheckinBonusRequest());
    }

    void OnRecvCheckinBonus(TcpMessage.RecvCheckinBonus result) {
        loadStart();
        TcpRequest.getInstance().Send(new TcpMessage.CheckinStatusRequest());

        if (result.result == 0) {
            if (result.list != null) {
                foreach (CheckinBonus checkin in result.list) {
                    // Dictionary.Add throws on an id already present, so this relies on LoadData
                    // having cleared the table and on each id appearing once per reply.
                    bonus.Add(checkin.id, checkin);
                }
            }
        }
        loadEnd();
    }

    void OnRecvCheckinStatus(TcpMessage.RecvCheckinStatus result) {
        if (result.result == 0) {
            signdate = result.sigdate;
            status[0] = result.s0;
            status[1] = result.s1;
            status[2] = result.s2;
            status[3] = result.s3;
            status[4] = result.s4;
            status[5] = result.s5;
            status[6] = result.s6;
            
            DateTime dateChecked = DateTime.ParseExact(signdate, "yyyyMMdd", CultureInfo.InvariantCulture);
            DateTime dateNow = DateTime.Now;
            // Compares year and day of year against local time, so any sign date on the same
            // calendar day counts. A sign date that isn't in yyyyMMdd form makes ParseExact throw
            // before this line.
            checkedToday = (dateChecked.Year == dateNow.Year && dateChecked.DayOfYear == dateNow.DayOfYear);
        }

        // A failed reply ends the load too. Resetting drops the listeners LoadData added, so each
        // call's listeners last one load cycle.
        loadEnd();
        loadStart = () => { };
        loadEnd = () => { };
    }
}
