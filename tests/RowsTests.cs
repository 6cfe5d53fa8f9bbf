/*
 * Checks how LinesCalculator builds the rows at start: names, numbers, unlock levels, alternating
 * colours, the per-second total and the scroll position of the Lines container. A second test
 * switches on the ordered-guns variant and checks both the hierarchy order and which row becomes
 * row 0. Row 1 is opened by writing it into the save and restarting, so the totals come from a
 * fresh build.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>LinesCalculator orders, numbers, colours and positions the rows and totals their earnings.</summary>
[Collection("Engine")]
public class RowsTests
{
    /// <summary>
    /// Child names of the Lines container in hierarchy order, including any spacer.
    /// </summary>
    static string[] Order() { return Find("Canvas/Lines").transform.Cast<Transform>().Select(t => t.name).ToArray(); }

    [Fact]
    public void RowsAreNumberedColouredAndOpenedByLevelWithTheirEarningsTotalled()
    {
        Start();
        LinesCalculator lines = LinesCalculator._Instance;
        Assert.Equal(new[] { "Line_Gun", "Line_Revolver", "Line_Camera", "Line_Robot", "Line_Crossbow" }, lines.lines.Select(l => l.name));
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, lines.lines.Select(l => l.lineNumber));
        Assert.Equal(new[] { 0, 2, 5, 10, 15 }, lines.lines.Select(l => l.levelToOpen));
        // Colours alternate by row: row 2 takes evenColor and row 3 takes oddColor.
        Assert.Equal(lines.evenColor, lines.lines[2].GetComponent<Image>().color);
        Assert.Equal(lines.oddColor, lines.lines[3].GetComponent<Image>().color);
        Assert.Equal("Level 2", Text(Row1 + "LockHolder/LockText"));
        Assert.False(Active(Row1 + "LockHolder/LockButton"));
        // Row 0: 6 bullets of $5 over ceil(6 x 1.3 s + 0.6 s) = 9 s.
        Assert.Equal("$3/s", Text("Canvas/TopPanelOld/PerSec"));
        Assert.Equal(Vector2.zero, Find("Canvas/Lines").GetComponent<RectTransform>().anchoredPosition);

        GameMaster.levelsInfo.Add(1, new LineClass());
        GameMaster.prestigeLevel[1] = 1;
        Restart();
        // Row 1 (x3 row): 6 bullets of $50 x 3 over 9 s, plus row 0; the x3 counts once.
        Assert.Equal("$103/s", Text("Canvas/TopPanelOld/PerSec"));
        Assert.Equal(new Vector2(0, -257), Find("Canvas/Lines").GetComponent<RectTransform>().anchoredPosition);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(1, new[] { "Spacer", "Line_Crossbow", "Line_Robot", "Line_Camera", "Line_Gun", "Line_Revolver" }, "Line_Revolver")]
    [InlineData(2, new[] { "Spacer", "Line_Robot", "Line_Crossbow", "Line_Revolver", "Line_Camera", "Line_Gun" }, "Line_Gun")]
    public void AnOrderedVariantPlacesAndNumbersTheRowsByItsList(int order, string[] hierarchy, string firstRow)
    {
        Start((ab, ab3, gp) => { ab.IsGunOrder = true; ab.GunsOrder = order; });
        Assert.Equal(hierarchy, Order());
        Assert.Equal(firstRow, LinesCalculator._Instance.lines[0].name);
        Assert.Equal(0, LinesCalculator._Instance.lines[0].lineNumber);
    }
}
