/*
 * Single scene-wide monitor that records screen orientation and size, and fires a landscape or
 * portrait event when either changes. A counter of in-progress actions disables the UI raycaster
 * while above zero and postpones orientation handling until it returns to zero. Every frame it
 * also spawns a ring view where a touch or mouse click ends, converted to canvas-local
 * coordinates. Awake also keeps the screen from sleeping.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

public class ScreenMonitor : SingletonBehaviour<ScreenMonitor> {

	#region PublicEvents

	/// <summary>
	/// Starting with an empty delegate lets the events be invoked when nothing has subscribed.
	/// </summary>
	public event Action onRotateToLandscape = delegate {};
	public event Action onRotateToPortrait = delegate {};

	#endregion

	#region PublicProperties

	/// <summary>
	/// Falls back to Portrait when no instance exists; Width and Height read the instance without
	/// that check, so they need the monitor to be alive.
	/// </summary>
	public static ScreenOrientation Orientation
	{
		get { return instance != null ? instance.orientation : ScreenOrientation.Portrait; }
	}
	
	/// <summary>
	/// Uses the stored orientation, not Screen.orientation: in landscape it is the longer side,
	/// otherwise the shorter. On a 1080×1920 screen it is 1920 in landscape and 1080 in portrait;
	/// orientations other than the four named count as portrait.
	/// </summary>
	public static int Width 
	{
		get {
			switch (SingletonBehaviour<ScreenMonitor>.instance.orientation) {
				case ScreenOrientation.Portrait:
				case ScreenOrientation.PortraitUpsideDown:
					return Math.Min(Screen.width, Screen.height);
				case ScreenOrientation.LandscapeLeft:
				case ScreenOrientation.LandscapeRight:
					return Math.Max(Screen.width, Screen.height);
				default:
					return Math.Min(Screen.width, Screen.height);
			}
		}
	}
	
	/// <summary>
	/// Mirror of Width: the longer side in portrait or unlisted orientations, the shorter side in
	/// landscape.
	/// </summary>
	public static int Height
	{
		get {
			switch (SingletonBehaviour<ScreenMonitor>.instance.orientation) {
			case ScreenOrientation.Portrait:
			case ScreenOrientation.PortraitUpsideDown:
				return Math.Max(Screen.width, Screen.height);
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
				return Math.Min(Screen.width, Screen.height);
			default:
				return Math.Max(Screen.width, Screen.height);
			}
		}
	}

	#endregion

	ScreenOrientation orientation = ScreenOrientation.Portrait;
	/// <summary>
	/// Nesting count of running actions; StartAction and FinishAction must be paired. Two starts
	/// and one finish leave it at 1, so the raycaster stays off and rotation stays deferred.
	/// </summary>
	int actionCount = 0;

	/// <summary>
	/// Set in Update when the screen size changes and cleared only when updateOrientation fires an
	/// event, so it survives frames in which actions block handling.
	/// </summary>
	bool sizeChanged = false;
	int width;
	int height;

	protected override void Awake() {
		base.Awake();

		orientation = Screen.orientation;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		width = Screen.width;
		height = Screen.height;
		sizeChanged = false;
	}

	public void StartAction() {
		actionCount++;
		// FindObjectOfType returns a single raycaster, so only that one is toggled.
		GraphicRaycaster caster = GameObject.FindObjectOfType<GraphicRaycaster>();
		if (caster != null) {
			caster.enabled = (actionCount == 0);
		}
	}

	public void FinishAction() {
		actionCount--;
		GraphicRaycaster caster = GameObject.FindObjectOfType<GraphicRaycaster>();
		if (caster != null) {
			caster.enabled = (actionCount == 0);
		}		
	}

	void OnGUI() {
		if (actionCount != 0) {
			return;
		} 
	}

	void LateUpdate() {
		if (actionCount != 0) {
			return;
		} 
		// Runs after Update, so a size change flagged in Update is handled in the same frame.
		updateOrientation(Screen.orientation);
	}

	void updateOrientation(ScreenOrientation orientation) {
		if (actionCount != 0) {
			return;
		} 

		// A resize alone fires the event for the current orientation again.
		if (this.orientation != orientation || sizeChanged) {
			this.orientation = orientation;
			sizeChanged = false;
		
			// Orientations other than the four named still update the stored value and clear the
			// flag, but raise no event.
			switch (orientation) {
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
				onRotateToLandscape();
				break;
			case ScreenOrientation.Portrait:
			case ScreenOrientation.PortraitUpsideDown:
				onRotateToPortrait();
				break;
			}
		}
	}

	void Update() {
		if (Input.touchCount >= 1) {
			var touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Ended) {
				var view = UIRoot.Root.AddView("UI/Ring", Vector3.zero, Vector3.zero, Quaternion.identity);
				var scale = UICanvas.scaleFactor;
				// Shifts from the screen's bottom-left origin to the canvas centre, then divides
				// by the scale factor: a touch at x=540 with a canvas width of 1080 and scale 1
				// lands at x=0.
				view.transform.localPosition = new Vector2((touch.position.x - UICanvas.Width * 0.5f) / scale, (touch.position.y - UICanvas.Height * 0.5f) / scale);
			}
		} else if (Input.GetMouseButtonUp(0)) {
			// The mouse is read only without a touch, so a tap that is also reported as the mouse
			// spawns one ring.
			var view = UIRoot.Root.AddView("UI/Ring", Vector3.zero, Vector3.zero, Quaternion.identity);
			var scale = UICanvas.scaleFactor;
			view.transform.localPosition = new Vector3((Input.mousePosition.x - UICanvas.Width * 0.5f) / scale, (Input.mousePosition.y - UICanvas.Height * 0.5f) / scale, 0);
		}

		// Only sets the flag; clearing is left to updateOrientation. The stored size follows the
		// screen every frame.
		sizeChanged = sizeChanged || width != Screen.width || height != Screen.height;
		if (sizeChanged) {
			width = Screen.width;
			height = Screen.height;
		}
	}
}
