/*
 * A popup that shows a reward icon and caption, hides itself when its button is pressed and then
 * raises onClick. The share button is wired only when the SDK singleton reports WxSupport;
 * otherwise it is hidden. Sharing opens the invite dialog with the icon texture and then closes
 * the pad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardPad : MonoBehaviour {
    [SerializeField]
    private Button btn;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Button shareMsg;

    [SerializeField]
    private Animation anim;

    private Vector2 iconSize = Vector2.zero;

    public event Action onClick = () => { };

    private void Awake() {
        this.gameObject.SetActive(false);

        btn.onClick.AddListener(Close);
        // Captured once, before any resize, so SetInfo always fits sprites into the original icon
        // box.
        iconSize = icon.rectTransform.rect.size;

        if(NorvelinSDK.getInstance().WxSupport) {
            shareMsg.onClick.AddListener(onShareMsg);
        }
        else {
            shareMsg.gameObject.SetActive(false);
        }
    }

    private void OnEnable() {
        anim.Play(PlayMode.StopAll);
    }

    private void Close() {
        this.gameObject.SetActive(false);

        onClick();
    }

    public void SetInfo(Sprite sprite, string content) {
        icon.sprite = sprite;
        icon.type = Image.Type.Simple;
        // Fits the texture inside that box while keeping its aspect: a 400x100 texture in a
        // 200x100 box gives scale 0.5 and size 200x50.
        float scale = Mathf.Min(iconSize.x / sprite.texture.width, iconSize.y / sprite.texture.height);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale);

        title.text = content;
    }

    void onShareMsg() {
        if(NorvelinSDK.getInstance().WxSupport) {
            InviteDialog.Show(string.Empty, icon.sprite.texture, new Color(0.4f, 0.4f, 0.4f, 0.4f));
        }
        else {
            MessageDialog.Show("友情提示", "本设备未安装微信客户端，无法使用微信分享功能。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
        }

        Close();
    }
};
