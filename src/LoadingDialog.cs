using System;
using UnityEngine;

/// <summary>
/// Covers the screen while a request is answered; OnLoadingOK closes it and hands the answer on.
/// </summary>
public class LoadingDialog : UIView
{
    private Action<object> onEnd;

    public static LoadingDialog Show<T>(Action<T> onEnd)
    {
        LoadingDialog dialog = UIRoot.Root.AddView<LoadingDialog>("UI/U_LoadingDialog");
        dialog.onEnd = (object data) => onEnd((T)data);
        return dialog;
    }

    public void OnLoadingOK(object data)
    {
        RemoveView();
        onEnd(data);
    }
}
