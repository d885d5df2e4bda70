using UnityEngine;
using jp.ne.donuts.uniclipboard;

/// <summary>
/// Static clipboard wrapper that makes its board on first use.
/// </summary>
public class UniClipboard
{
	private static IBoard _board;
	private static IBoard board {
		get {
			if(_board == null) {
				// The Java class behind AndroidBoard exists only on a device; elsewhere EditorBoard.
#if UNITY_ANDROID && !UNITY_EDITOR
				_board = new AndroidBoard ();
#else
				_board = new EditorBoard ();
#endif
			}
			return _board;
		}
	}
	
	public static void SetText(string str) {
		Debug.Log ("SetText");
		board.SetText (str);
	}
	public static string GetText() {
		return board.GetText();
	}
}

class EditorBoard : IBoard
{
	public EditorBoard() {}
	public void SetText(string str) {
		GUIUtility.systemCopyBuffer = str;
	}
	public string GetText() {
		return GUIUtility.systemCopyBuffer;
	}
}

class AndroidBoard : IBoard
{
	/// <summary>
	/// Needs the Java class named here, which only exists on an Android device build.
	/// </summary>
	AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
	public AndroidBoard() {}
	public void SetText(string str) {
		Debug.Log ("Set Text At AndroidBoard: "+str);
		cb.CallStatic ("setText", str);
	}
	public string GetText() {
		return cb.CallStatic<string> ("getText");
	}
}
