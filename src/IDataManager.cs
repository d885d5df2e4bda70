using System;

/// <summary>
/// A manager that loads its data after login; it calls loadStart when it begins and loadEnd once
/// its data has arrived, so the login's loading bar can wait for it.
/// </summary>
public interface IDataManager
{
    void LoadData(Action loadStart, Action loadEnd);
}
