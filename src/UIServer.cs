/*
 * Shows one server entry; selecting it tells the server list to use the stored index and raises
 * onSelected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIServer : UIView
{
    public event Action onSelected = () => { };

    [SerializeField]
    private Text label;

    private int id;
    public void SetInfo(int index, string name)
    {
        // The displayed index also serves as the id passed to SelectServer.
        this.id = index;
        this.label.text = string.Format("{0}. {1}", index, name);
    }

    public void SelectServer()
    {
        ServerList.getInstance().SelectServer(id);
        onSelected();
    }
}
