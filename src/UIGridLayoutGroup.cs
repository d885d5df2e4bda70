/*
 * A grid layout view that, every frame, can stretch the GridLayoutGroup's cell size to its own
 * rect's width and/or height, depending on fillWidth and fillHeight.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class UIGridLayoutGroup : UIView {

	[SerializeField] private bool fillWidth;
	[SerializeField] private bool fillHeight;

	protected override void onCreate ()
	{
		base.onCreate ();
	}

	// Use this for initialization
	void Start () {
		autoFillSize ();
	}

	// Update is called once per frame
	void Update () {
		autoFillSize ();
	}

	private void autoFillSize()
	{
		if (fillWidth || fillHeight) {
			var trans = this.transform as RectTransform;
			var content = trans.rect;
			var component = this.gameObject.GetComponent<GridLayoutGroup> ();
			var size = component.cellSize;
			// Only the selected axes are replaced; the other keeps its configured cell size.
			if (fillWidth) size.x = content.width;
			if (fillHeight) size.y = content.height;
			component.cellSize = size;
		}
	}
}
