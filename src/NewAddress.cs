/*
 * Form for a new shipping address. The province dropdown is filled from CityNameManager.province,
 * and the city list is rebuilt on every province change. Confirm sends the fields through
 * AddressManager.AddAddress, and its callback slides in the address list. Close slides the shop
 * view in from the left while this view slides right and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HttpMessage;

public class NewAddress : UIView
{
    [SerializeField]
    private ExtButton close = null;
    [SerializeField]
    private InputField username = null;
    [SerializeField]
    private InputField tel = null;
    [SerializeField]
    private Dropdown province = null;
    [SerializeField]
    private Dropdown city = null;
    [SerializeField]
    private InputField zipCode = null;
    [SerializeField]
    private InputField addr = null;
    [SerializeField]
    private ExtButton confirm = null;

    protected override void onCreate()
    {
        base.onCreate();

        close.onClick.AddListener(OnClose);
        confirm.onClick.AddListener(CreateAddress);
        province.onValueChanged.AddListener(OnProvinceChanged);

        province.ClearOptions();
        province.AddOptions(CityNameManager.province);
        province.value = 0;
        province.RefreshShownValue();
        // Called directly so the city list is filled for the first province even if setting value
        // to 0 raised no change event.
        OnProvinceChanged(0);
    }

    private void OnClose()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
        view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero, null);
        Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
    }

    private void CreateAddress()
    {
        // The form moves on to the address list once the server has answered, so the list holds
        // the new address.
        SingletonBehaviour<AddressManager>.getInstance().AddAddress(
            username.text, tel.text, CityNameManager.Province(province.value), CityNameManager.City(province.value, city.value), zipCode.text, addr.text, delegate(AddAddressResult result)
            {
                UIView view = UIRoot.Root.AddView("UI/U_Address", Vector3.zero, Vector3.one, Quaternion.identity);
                view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero, null);
                Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
            });
    }
    
    private void OnProvinceChanged(int val)
    {
        city.ClearOptions();
        // Reads province.value instead of the val argument, which holds the same index when the
        // event fires. A province with no entry in CityNameManager.city leaves the city list
        // empty.
        string provinceName = province.options[province.value].text;
        if (CityNameManager.city.ContainsKey(provinceName))
        {
            city.AddOptions(CityNameManager.city[provinceName]);
        }
        city.value = 0;
        city.RefreshShownValue();
    }
}
