/*
 * A Mask component with an extra serialized stencil material. Only one is allowed per object and
 * it also runs in the editor, but it builds its material exactly as Mask does.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]

[DisallowMultipleComponent]
[ExecuteInEditMode]
public class SmoothMask : Mask {
    [SerializeField]
    Material stencilMaterial;

    protected SmoothMask()
    {
    }

    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        return base.GetModifiedMaterial(baseMaterial);
    }
}
