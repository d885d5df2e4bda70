/*
 * A radio button that re-sorts the shop's list whenever its option is switched, and reports the
 * switch as accepted.
 */
using UnityEngine;

namespace Option
{
	[RequireComponent(typeof(ExtButton))]
	public class SortRadioButton : RadioButton
	{
		void ShiftOption()
		{
		}

		internal override bool onShiftOption()
		{
			ShopManager.getInstance().ReSort();
			return true;
		}
	}
}
