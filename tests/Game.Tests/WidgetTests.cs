/*
 * Tests two UI widgets by parsing a JSON prefab string, instantiating it on a fresh stage and
 * advancing the engine in 0.05 steps. The grid test shifts the content offset past a row and
 * checks the child order and the corrected offset. The radio test drives one group with clicks and
 * a manager call, then checks selection flags and every option the listener heard.
 */
using System.Collections.Generic;
using Option;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests
{
    /// <summary>
    /// Cells 100 tall with vertical spacing 10 give a row pitch of 110, which the offsets below
    /// rely on.
    /// </summary>
    const string Grid = @"{""components"": [{""type"": ""ScrollRect"", ""fields"": {""content"": ""#Content"",
        ""onValueChanged"": [{""target"": ""#Content"", ""method"": ""onScroll""}]}}],
      ""children"": [{""name"": ""Content"", ""components"": [
        {""type"": ""GridLayoutGroup"", ""fields"": {""cellSize"": [100, 100], ""spacing"": [0, 10], ""constraintCount"": 2}},
        {""type"": ""ScrollGrid"", ""fields"": {""group"": ""#Content"", ""scroll"": ""#""}}],
        ""children"": [{""name"": ""a""}, {""name"": ""b""}, {""name"": ""c""}, {""name"": ""d""}, {""name"": ""e""}, {""name"": ""f""}]}]}";

    /// <summary>
    /// Joins child names in sibling order, so one-letter names make the whole order comparable as
    /// one string.
    /// </summary>
    static string Order(Transform content)
    {
        string s = "";
        foreach (Transform t in content) s += t.name;
        return s;
    }

    [Fact]
    public void ScrollGridMovesARowTopToBottomAndBackWhenContentPassesARow()
    {
        Stage.Fresh();
        GameObject list = Object.Instantiate(Prefab.Parse(Grid, "List"));
        ScrollGrid grid = list.GetComponentInChildren<ScrollGrid>();
        RectTransform content = (RectTransform)grid.transform;
        // No child here is named "x", so this returns true for every item.
        grid.onItemScroll = (item, direction) => item.name != "x";
        Engine.Step(0.05f);

        // 115 passes one pitch of 110, so row "ab" moves to the end and y drops by 110 to 5.
        content.anchoredPosition = new Vector2(0, 115);
        Engine.Step(0.05f);
        Assert.Equal("cdefab", Order(content));
        Assert.Equal(5f, content.anchoredPosition.y, 3);

        // -5 is below zero, so the last row returns to the top and y rises by 110 to 105.
        content.anchoredPosition = new Vector2(0, -5);
        Engine.Step(0.05f);
        Assert.Equal("abcdef", Order(content));
        Assert.Equal(105f, content.anchoredPosition.y, 3);
    }

    /// <summary>
    /// All three buttons share group 71; "a" starts selected and "s" holds two options.
    /// </summary>
    const string Radios = @"{""children"": [
        {""name"": ""a"", ""components"": [{""type"": ""Option.RadioButton"", ""fields"": {""radioGroup"": 71, ""option"": ""a"", ""selected"": true}}]},
        {""name"": ""b"", ""components"": [{""type"": ""Option.RadioButton"", ""fields"": {""radioGroup"": 71, ""option"": ""b""}}]},
        {""name"": ""s"", ""components"": [{""type"": ""Option.ShiftRadioButton"", ""fields"": {""radioGroup"": 71,
            ""options"": [{""option"": ""up""}, {""option"": ""down""}]}}]}]}";

    [Fact]
    public void RadioGroupSelectsOneAndAShiftButtonCyclesItsOptions()
    {
        Stage.Fresh();
        List<string> heard = new List<string>();
        // Registered before instantiation, so the initial selection of "a" is heard first.
        Singleton<RadioGroupManager>.getInstance().AddSelectChangedListener(71, option => heard.Add(option));
        GameObject panel = Object.Instantiate(Prefab.Parse(Radios, "Panel"));
        Engine.Step(0.05f);
        RadioButton a = panel.transform.Find("a").GetComponent<RadioButton>();
        RadioButton b = panel.transform.Find("b").GetComponent<RadioButton>();
        RadioButton s = panel.transform.Find("s").GetComponent<RadioButton>();

        Player.Click(b.gameObject);
        Assert.True(b.Selected);
        Assert.False(a.Selected);
        Assert.False(s.Selected);

        // The first click selects "up", the second moves to "down" and the third wraps back to
        // "up".
        Player.Click(s.gameObject);
        Player.Click(s.gameObject);
        Player.Click(s.gameObject);
        Assert.True(s.Selected);
        Assert.False(b.Selected);
        Assert.Equal(new[] { "a", "b", "up", "down", "up" }, heard);

        Player.Click(a.gameObject);
        Assert.False(s.Selected);
        // The shift button keeps its last option after losing the selection.
        Assert.Equal("up", s.Option);

        // An option no button has clears the selection, also when nothing is selected any more.
        Singleton<RadioGroupManager>.getInstance().SelectOption(71, "none");
        // Each call reports null, giving two trailing nulls.
        Singleton<RadioGroupManager>.getInstance().SelectOption(71, "none");
        Assert.False(a.Selected);
        Assert.Equal(new[] { "a", "b", "up", "down", "up", "a", null, null }, heard);
    }
}
