/*
 * Shows one saved address as a radio option. SetData fills the texts, keeps the address number,
 * and selects the option when it matches the manager's current address. A removal notice with the
 * same number removes this view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAddressItem : UIView
{
    [SerializeField]
    private Text userName;

    [SerializeField]
    private Text tel;

    [SerializeField]
    private Text addr;

    /// <summary>
    /// Stays -1 until SetData receives non-null data.
    /// </summary>
    private long id = -1L;

    public long Id
    {
        get { return id; }
    }

    protected override void onCreate()
    {
        base.onCreate();
    }

    public void SetData(AddressData data, int radioGroup)
    {
        if (data != null)
        {
            userName.text = data.name;
            tel.text = data.phone;
            addr.text = data.address;
            id = data.no;

            // Requires a RadioButton on the same object; the address number, as text, becomes the
            // option's value.
            Option.RadioButton button = gameObject.GetComponent<Option.RadioButton>();
            button.Init(radioGroup, SingletonBehaviour<AddressManager>.getInstance().CurrentID == id, string.Format("{0}", id));
        }
    }

    /// <summary>
    /// Ignores numbers for other addresses, so it can be broadcast to every row.
    /// </summary>
    internal void OnAddressRemoved(long no)
    {
        if (id == no)
        {
            RemoveView();
        }
    }
}
