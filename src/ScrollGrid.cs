/*
 * Turns a GridLayoutGroup inside a ScrollRect into an endless list by recycling rows. When the
 * content moves past one row height or below zero, onScroll shifts it back by one row. It then
 * moves a row of children from one end of the sibling order to the other, calling the begin,
 * scroll and end callbacks for each. Finally it shifts private ScrollRect positions, reached by
 * reflection, by the same row so dragging and inertia continue without a jump.
 */
using System;
using System.Reflection;

using UnityEngine;
using UnityEngine.UI;

public class ScrollGrid : UIView {
    [SerializeField]
    private GridLayoutGroup group;

    [SerializeField]
    private ScrollRect scroll;

    private FieldInfo startPos;

    private FieldInfo prevPos;

    private FieldInfo velocity;

    /// <summary>
    /// The default handlers return false, so children are not moved until a real onItemScroll is
    /// assigned.
    /// </summary>
    public ItemScroll onItemScrollBegin = (Transform transform, ScrollDirection direction) => {
        return false;
    };

    public ItemScroll onItemScroll = (Transform transform, ScrollDirection direction) => {
        return false;
    };

    public ItemScroll onItemScrollEnd = (Transform transform, ScrollDirection direction) => {
        return false;
    };

    protected override void onCreate() {
        base.onCreate();

        Type scrollRectType = typeof(ScrollRect);
        startPos = scrollRectType.GetField("m_ContentStartPosition", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
        prevPos = scrollRectType.GetField("m_PrevPosition", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
        velocity = scrollRectType.GetField("m_Velocity", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
    }

    protected override void onDestroy() {
        base.onDestroy();
    }

    public void onScrollEnd() {
        // Zeroing the private velocity stops inertial movement at once.
        velocity.SetValue(scroll, Vector2.zero);
    }

    public void onScroll(Vector2 normal) {
        RectTransform rtf = transform as RectTransform;
        Vector2 ap = rtf.anchoredPosition;

        // One row is the cell height plus the spacing: with a cell of 100 and spacing of 10, a y
        // of 115 becomes 5 and the first constraintCount children move to the end.
        if(ap.y > group.cellSize.y + group.spacing.y) {
            ap.y -= group.cellSize.y + group.spacing.y;
            rtf.anchoredPosition = ap;

            // Index 0 is read again on each pass, which picks the next child once the previous one
            // has been moved to the end.
            for(int i = 0; i < group.constraintCount; i++) {
                Transform trans = transform.GetChild(0);

                onItemScrollBegin(trans, ScrollDirection.DOWN);
                if(onItemScroll(trans, ScrollDirection.DOWN))
                    trans.SetAsLastSibling();
                onItemScrollEnd(trans, ScrollDirection.DOWN);
            }

            Vector2 sp = (Vector2)startPos.GetValue(scroll);
            sp.y -= group.cellSize.y + group.spacing.y;
            startPos.SetValue(scroll, sp);

            Vector2 pp = (Vector2)prevPos.GetValue(scroll);
            pp.y -= group.cellSize.y + group.spacing.y;
            prevPos.SetValue(scroll, pp);
        }
        else if(ap.y < 0.0f) {
            ap.y += group.cellSize.y + group.spacing.y;
            rtf.anchoredPosition = ap;

            for(int i = 0; i < group.constraintCount; i++) {
                Transform trans = transform.GetChild(transform.childCount - 1);

                onItemScrollBegin(trans, ScrollDirection.UP);
                if(onItemScroll(trans, ScrollDirection.UP))
                    trans.SetAsFirstSibling();
                onItemScrollEnd(trans, ScrollDirection.UP);
            }

            Vector2 sp = (Vector2)startPos.GetValue(scroll);
            sp.y += group.cellSize.y + group.spacing.y;
            startPos.SetValue(scroll, sp);

            Vector2 pp = (Vector2)prevPos.GetValue(scroll);
            pp.y += group.cellSize.y + group.spacing.y;
            prevPos.SetValue(scroll, pp);
        }
    }
};
