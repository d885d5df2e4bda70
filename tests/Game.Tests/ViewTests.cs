/*
 * Unit checks of UIView on a bare canvas: Move converts screen pixels to local units by the canvas
 * scale, and AddView instantiates a prefab under a parent view.
 */
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void MoveSlidesFromScreenPixelsToItsDestinationInItsTimeAndCallsBack()
    {
        Stage.Fresh();
        GameObject canvas = Stage.Canvas(2f);
        GameObject node = new GameObject("View");
        node.transform.SetParent(canvas.transform);
        UIView view = node.AddComponent<UIView>();
        int finished = 0;

        view.Move(new Vector2(1080, 0), Vector2.zero, () => finished++);
        // At scale 2, the 1080 screen pixels start out as 540 local units.
        Assert.Equal(540f, view.transform.localPosition.x, 3);
        Engine.Step(0.15f);
        // The view is halfway, at 270, after 0.15 s.
        Assert.Equal(270f, view.transform.localPosition.x, 3);
        Assert.Equal(0, finished);
        Engine.Step(0.15f);
        Engine.Step(0.15f);
        Assert.Equal(0f, view.transform.localPosition.x, 3);
        // By 0.45 s the move is done and the callback has run exactly once.
        Assert.Equal(1, finished);
    }

    [Fact]
    public void PrefabAddedAsViewGetsItsParentAndSerializedFields()
    {
        Stage.Fresh();
        GameObject canvas = Stage.Canvas(1f);
        UIView root = new GameObject("Root").AddComponent<UIView>();
        root.transform.SetParent(canvas.transform);

        GameObject prefab = PrefabsManager.getInstance().Load("UI/U_ScrollLight");
        UIView added = root.AddView(prefab);
        UIScrollLight light = added.GetComponent<UIScrollLight>();
        light.Content = "hello";

        Assert.Same(root, added.Parent);
        Assert.Same(root.transform, added.transform.parent);
        // The added view takes the prefab's name.
        Assert.Equal("U_ScrollLight", added.name);
        // The prefab's speed (not the script's default of 100) moves the text.
        float start = added.transform.localPosition.x;
        Engine.Step(1f);
        Assert.Equal(start - 150f, added.transform.localPosition.x, 3);
    }
}
