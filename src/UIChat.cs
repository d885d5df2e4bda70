/*
 * Opens the on-screen keyboard from a button and polls it every frame; when input is done,
 * non-empty text that passes the RegWords keyword check is sent as a chat message to the current
 * game room.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChat : MonoBehaviour {
	[SerializeField]
	private Button open;

	private TouchScreenKeyboard keyboard;

	void Awake() {
		TouchScreenKeyboard.hideInput = false;
		open.onClick.AddListener(onKeyBoardOpen);
	}
	void onKeyBoardOpen() {
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false);	
	}
	void Update() {
		if (keyboard != null && keyboard.done) {
			keyboard.active = false;
			Debug.LogWarning("TouchScreenKeyboard: " + keyboard.text);
			if (GameManager.getInstance().CurrentGame > 0 && !string.IsNullOrEmpty(keyboard.text)) {
				if(!RegWords.ContainKeyWords(keyboard.text)) {
					TcpMessage.ChatMessageRequest request = new TcpMessage.ChatMessageRequest();
					request.roomid = GameManager.getInstance().CurrentGame;
					request.chat_context = keyboard.text;
					TcpRequest.getInstance().Send(request);
				} else {
					Debug.LogWarning("Key Word Match");
				}
			}
			// Clearing the field makes each opened keyboard's text handled only once; with
			// CurrentGame 0 or less the text is dropped.
			keyboard = null;
		}
	}
}
