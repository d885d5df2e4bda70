/*
 * A UIView that requires an Image component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImage : UIView {
}
