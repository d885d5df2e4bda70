using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps its Image showing the account's head picture whenever the head URL changes.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIHeadIconMonitor : MonoBehaviour
{
    void Awake()
    {
        AccountManager.getInstance().onHeadIconUpdate += onHeadIconUpdate;
    }

    void OnDestroy()
    {
        AccountManager.getInstance().onHeadIconUpdate -= onHeadIconUpdate;
    }

    void onHeadIconUpdate(string url)
    {
        FileManager.getInstance().LoadSprite(0, url, true, (long id, Sprite sprite) =>
        {
            if (sprite != null && this != null)
                GetComponent<Image>().sprite = sprite;
        });
    }
}
