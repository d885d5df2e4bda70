using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coming events that the server login announced.
/// </summary>
public class ForecastDialog : FadeDialog
{
    [SerializeField]
    private Text content;

    public static void Show()
    {
        ForecastDialog dialog = FadeDialog.Show<ForecastDialog>(null, "UI/U_ForecastDialog");
        dialog.content.text = SingletonBehaviour<EventManager>.getInstance().ForeShow;
    }
}
