/*
 * Turns chat messages into scrolling notices: the static RecvChatMessage callback queues
 * successful messages as "nickname: text", and Update spawns at most one clone of the hidden
 * template per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TcpMessage;

public class UINotice : MonoBehaviour
{
    [SerializeField]
    private GameObject temp;

    private List<string> notices = new List<string>();

    void Awake()
    {
        ResponsePack<RecvChatMessage>.callBack += onChatMessage;
        temp.SetActive(false);
    }

    void OnDestroy()
    {
        ResponsePack<RecvChatMessage>.callBack -= onChatMessage;
    }

    private void onChatMessage(RecvChatMessage result)
    {
        if (result.result == 0)
        {
            notices.Add(result.nickname + ": " + result.chat_context);
        }
    }

    void Update()
    {
        if(notices.Count > 0)
        {
            string str = notices[0];
            notices.RemoveAt(0);

            GameObject obj = Instantiate(temp);
            Text text = obj.GetComponent<Text>();
            text.text = str;

            // Each clone starts at an x equal to the panel width and a random y from -480 to -1,
            // since the int Random.Range excludes its maximum.
            obj.transform.SetParent(transform);
            (obj.transform as RectTransform).anchoredPosition = new Vector2((transform as RectTransform).rect.width, Random.Range(-480, 0));
            obj.SetActive(true);
        }
    }
}
