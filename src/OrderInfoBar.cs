/*
 * Fills an order panel with name, phone, address and tracking number, and toggles its visibility
 * with a control button whose sprite reflects the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderInfoBar : MonoBehaviour {
    [SerializeField]
    private Text user;

    [SerializeField]
    private Text phone;

    [SerializeField]
    private Text address;

    [SerializeField]
    private Text express;

    [SerializeField]
    private Sprite showSprite;

    [SerializeField]
    private Sprite hideSprite;

    [SerializeField]
    private ExtButton ctrl;

    public void SetInfo(OrderManager.OrderGroup data) {
        Debug.Log("Order Name: " + data.name);

        user.text = data.name;
        phone.text = data.phone;
        address.text = data.address;
        ctrl.image.sprite = showSprite;
        // A null or empty tracking number shows a fixed placeholder label instead.
        express.text = "运单号: " + (string.IsNullOrEmpty(data.express) ? "生成中" : data.express);
    }

    public void SwitchVisible() {
        gameObject.SetActive(!gameObject.activeSelf);
        // The state is read after SetActive, so a panel that is now visible gets hideSprite.
        ctrl.image.sprite = gameObject.activeSelf ? hideSprite : showSprite;
    }
};
