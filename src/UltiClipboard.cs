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
				// Every platform gets AndroidBoard. EditorBoard is never chosen here.
				_board = new AndroidBoard ();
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
