/*
 * Holds a ScrollRect, a GridLayoutGroup and two sets of scroll and grid settings prefixed v and h.
 * The class declares no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollView : UIView {

	[SerializeField] private ScrollRect scroll;
	[SerializeField] private bool vHorizontal;
	[SerializeField] private bool vVertical;
	[SerializeField] private bool hHorizontal;
	[SerializeField] private bool hVertical;
	[SerializeField] private GridLayoutGroup group;
	/// <summary>
	/// The v-prefixed fields form one complete set of grid settings (constraint, count, padding,
	/// cell size and spacing), and the h-prefixed fields repeat the same set.
	/// </summary>
	[SerializeField] private GridLayoutGroup.Constraint vConstraint;
	[SerializeField] private int vConstraintCount;
	[SerializeField] private RectOffset vPadding;
	[SerializeField] private Vector2 vCellSize = Vector2.zero;
	[SerializeField] private Vector2 vSpacing = Vector2.zero;
	[SerializeField] private GridLayoutGroup.Constraint hConstraint;
	[SerializeField] private int hConstraintCount;
	[SerializeField] private RectOffset hPadding;
	[SerializeField] private Vector2 hCellSize = Vector2.zero;
	[SerializeField] private Vector2 hSpacing = Vector2.zero;
}
