/*
 * Caches its own RectTransform when created, through the UIView onCreate hook, and keeps landscape
 * and portrait padding values.
 */
using UnityEngine;

public class AutoStrechTransform : UIView
{
    RectTransform component = null;

    [SerializeField]
    Vector2 landscapePadding = Vector2.zero;

    [SerializeField]
    Vector2 portraitPadding = Vector2.zero;

    protected override void onCreate()
    {
        base.onCreate();

        component = transform as RectTransform;
    }

    protected override void onDestroy()
    {
        base.onDestroy();
    }
}
