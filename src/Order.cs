/*
 * Lists orders from OrderManager in DESCEND order. The row prefab is loaded once and paired with
 * each OrderGroup in an object array. A LoadingTask on the same object then calls onCreateOrder
 * for each pair to add a UIOrder row. Without a LoadingTask no rows are built. The cart button
 * swaps this view for the cart, and close slides the shop back in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HttpMessage;

public class Order : UIView
{
    [SerializeField]
    private ExtButton showCart = null;
    [SerializeField]
    private ExtButton close = null;
    [SerializeField]
    private UIView contentGroup = null;
    [SerializeField]
    private GameObject emptyLabel = null;

    protected override void onCreate()
    {
        base.onCreate();

        showCart.onClick.AddListener(ShowCart);
        close.onClick.AddListener(CloseView);

        GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_Order");
        var orders = SingletonBehaviour<OrderManager>.getInstance().GetOrders(OrderManager.DESCEND);
        List<object> param = new List<object>();
        foreach (var item in orders)
        {
            // onCreateOrder unpacks this pair by position: prefab first, then the order.
            object[] tmp = new object[2] { prefab, item };
            param.Add(tmp);
        }
        var loadTask = GetComponent<LoadingTask>();
        if (loadTask != null)
            loadTask.RunTask(param, onCreateOrder, 3);
        // The empty label depends only on the order count, so it is correct before the rows finish
        // building.
        emptyLabel.SetActive(orders.Count == 0);
    }

    private bool onCreateOrder(object data)
    {
        object[] tmp = data as object[];
        GameObject prefab = tmp[0] as GameObject;
        OrderManager.OrderGroup order = tmp[1] as OrderManager.OrderGroup;
        UIView view = contentGroup.AddView(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
        UIOrder uiorder = view.GetComponent<UIOrder>();
        uiorder.SetInfo(order);
        // Returns true for every order.
        return true;
    }

    private void ShowCart()
    {
        UIRoot.Root.AddView("UI/U_Cart", Vector3.zero, Vector3.one, Quaternion.identity);
        RemoveView();
    }
    
    private void CloseView()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
        view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero, null);
        Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
    }
}
