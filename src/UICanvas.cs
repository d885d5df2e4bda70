/*
 * Exposes one canvas's scale factor and pixel size through static properties, using a static
 * instance that Awake sets; Awake also sets the scaler to match width or height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
[RequireComponent(typeof(Canvas))]
public class UICanvas : MonoBehaviour
{
    /// <summary>
    /// Static getters read this field, so they throw NullReferenceException if used before any
    /// Awake has run.
    /// </summary>
    protected static UICanvas instance = null;
    public static float scaleFactor { 
		get { 
			return instance.canvas.scaleFactor; 
		} 
	}

	public static float Width {
		get { 
			return instance.canvas.pixelRect.width; 
		} 
	}
	public static float Height {
		get { 
			return instance.canvas.pixelRect.height; 
		} 
	}
    CanvasScaler scaler;
	Canvas canvas;
	void Awake()
    {
        instance = this;
        scaler = gameObject.GetComponent<CanvasScaler>();
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		canvas = gameObject.GetComponent<Canvas>();
    }

	/// <summary>
	/// Empty handler, with no cleanup of the static instance.
	/// </summary>
	void OnDestroy()
    {
    }
}
