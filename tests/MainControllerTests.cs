/*
 * Each test drives MainController through a fresh Scene with the same text commands the start
 * reads, then compares the lit cells with expected cell indices. At builds the expected indices
 * from small row patterns, and Live reads the board back in the same ascending row-major order, so
 * Assert.Equal compares the two arrays directly. Run timing is checked by counting ticks. The only
 * state shared between tests is the static Application.quitting event.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>MainController's jobs, run through the scene and commands of the start in example/.</summary>
public class MainControllerTests
{
    // The glider that ImportItem 2 loads, and its next three generations.
    static readonly int[] Glider0 = At(36, 23, ".o.", "..o", "ooo");
    /// <summary>
    /// Each generation is anchored at the top left of its 3 by 3 box, so the glider moving down one
    /// row shows as the anchor row going from 36 to 37.
    /// </summary>
    static readonly int[] Glider1 = At(37, 23, "o.o", ".oo", ".o.");
    static readonly int[] Glider2 = At(37, 23, "..o", "o.o", ".oo");

    /// <summary>The cell indices of the 'o's of a pattern whose top left cell is at row, column.</summary>
    static int[] At(int row, int column, params string[] pattern)
    {
        // Rows are walked top to bottom and columns left to right, so indices come out ascending;
        // for Glider0 the first 'o' is at r 0, c 1, giving 36 * 50 + 23 + 1 = 1824, and an empty
        // string yields a blank row.
        return (from r in Enumerable.Range(0, pattern.Length)
                from c in Enumerable.Range(0, pattern[r].Length)
                where pattern[r][c] == 'o'
                select (row + r) * Scene.Columns + column + c).ToArray();
    }

    static int[] Live(Scene scene) => Enumerable.Range(0, scene.Cells.Length).Where(i => scene.Cells[i].isOn).ToArray();

    static Scene Run(Scene scene, params string[] commands)
    {
        foreach (var command in commands)
        {
            scene.Run(command);
        }
        return scene;
    }

    [Fact]
    public void Awake_LoadsTheFifthPresetWhereRulePlacesIt()
    {
        // The two empty strings leave rows 37 and 38 blank between the preset's upper and lower
        // parts.
        Assert.Equal(At(35, 23, "oo", ".oo", "", "", "ooo"), Live(new Scene()));
    }

    [Fact]
    public void NextStep_CountsEveryCellBeforeAnyChanges()
    {
        Assert.Equal(Glider1, Live(Run(new Scene(), "ImportItem 2", "NextStep")));
    }

    [Fact]
    public void BeginRun_AdvancesOnTheThirteenthFixedStepUntilStopRun()
    {
        // At the starting speed, twelve fixed steps leave Glider0 and the thirteenth advances it
        // one generation.
        var scene = Run(new Scene(), "ImportItem 2", "BeginRun", "tick 12");
        Assert.Equal(Glider0, Live(scene));
        Assert.Equal(Glider1, Live(Run(scene, "tick 1")));
        Assert.Equal(Glider1, Live(Run(scene, "StopRun", "tick 100")));
    }

    [Fact]
    public void PreviousStep_GoesBackOneSnapshotAtATimeAndNotPastTheStart()
    {
        var scene = new Scene();
        var preset = Live(scene);
        // With no snapshot taken yet, PreviousStep leaves the preset unchanged.
        Assert.Equal(preset, Live(Run(scene, "PreviousStep")));

        Run(scene, "ImportItem 2", "NextStep", "NextStep", "NextStep");
        Assert.Equal(Glider2, Live(Run(scene, "PreviousStep")));
        Assert.Equal(Glider1, Live(Run(scene, "PreviousStep")));
        Assert.Equal(Glider0, Live(Run(scene, "PreviousStep")));
        // A fourth PreviousStep stays on Glider0, the earliest snapshot.
        Assert.Equal(Glider0, Live(Run(scene, "PreviousStep")));
    }

    [Fact]
    public void PreviousStep_AfterAStepOrAResumedRunShowsTheGenerationBefore()
    {
        // The resumed run covers two generations, reaching the one after Glider2, and a single
        // PreviousStep must land on Glider2, so each generation of a resumed run leaves its own
        // snapshot.
        var scene = Run(new Scene(), "ImportItem 2", "BeginRun", "tick 13", "StopRun", "BeginRun", "tick 26", "StopRun", "PreviousStep");
        Assert.Equal(Glider2, Live(scene));
        scene = Run(new Scene(), "ImportItem 2", "NextStep", "BeginRun", "tick 26", "StopRun", "PreviousStep");
        Assert.Equal(Glider2, Live(scene));
    }

    [Fact]
    public void BackToInit_StopsAndRestoresTheStart_ClearAll_EmptiesTheGrid()
    {
        // The 13 ticks after BackToInit would advance a running board, so Glider0 staying put
        // shows the run was stopped.
        var scene = Run(new Scene(), "ImportItem 2", "BeginRun", "tick 26", "BackToInit", "tick 13");
        Assert.Equal(Glider0, Live(scene));
        Assert.Empty(Live(Run(scene, "ClearAll")));
    }

    [Fact]
    public void ZoomButtons_SetThePanelScale()
    {
        var scene = new Scene();
        foreach (var (command, scale) in new[] { ("IncreasePanel", 5), ("MiddlePanel", 2), ("DecreasePanel", 1) })
        {
            scene.Run(command);
            Assert.Equal(new Vector3(scale, scale, 1), scene.Panel.localScale);
        }
    }

    [Fact]
    public void SpeedButtons_MoveThroughOneFourAndTwentyAndSetThePace()
    {
        var scene = Run(new Scene(), "ImportItem 2");
        // The label stays at 1 and at 20 when pushed past them, and SpeedDown from 20 goes back to
        // 4.
        var steps = new[] { ("SpeedDown", "1"), ("SpeedDown", "1"), ("SpeedUp", "4"), ("SpeedUp", "20"), ("SpeedUp", "20"), ("SpeedDown", "4"), ("SpeedUp", "20") };
        foreach (var (command, label) in steps)
        {
            scene.Run(command);
            Assert.Equal(label, scene.SpeedText.text);
        }
        // At speed 20 a generation takes three fixed steps instead of thirteen.
        Assert.Equal(Glider0, Live(Run(scene, "BeginRun", "tick 2")));
        Assert.Equal(Glider1, Live(Run(scene, "tick 1")));
    }

    [Fact]
    public void ShowImportPanel_ShowsIt_ImportItem_ReplacesThePattern()
    {
        var scene = Run(new Scene(), "ShowImportPanel", "ImportItem 2");
        Assert.True(scene.ImportPanel.activeSelf);
        Assert.Equal(Glider0, Live(scene));
    }

    [Fact]
    public void Rule_ReadsCountsRunsAndATrailingRowCount()
    {
        // After the rule text, "2b3o" gives "..ooo", "$o2bo" gives "o..o", and "2$" ends that row
        // and leaves one empty row before "5o".
        var scene = Run(new Scene(), "rule x = 5, y = 4, rule = B3/S232b3o$o2bo2$5o!");
        Assert.Equal(At(35, 22, "..ooo", "o..o", "", "ooooo"), Live(scene));
        // A row that ends in dead cells, then a row count.
        Assert.Equal(At(36, 23, "o", "", "ooo"), Live(Run(scene, "rule x = 3, y = 3, rule = B3/S23o2b2$3o!")));
    }

    [Fact]
    public void QuitGame_CallsApplicationQuit()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The event is static, so the handler is removed before asserting to keep it off later
        // scenes.
        Application.quitting += onQuit;
        new Scene().Run("QuitGame");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void EdgeAndCornerCells_CountOnlyTheNeighboursThatExist()
    {
        // The left-edge column of three turns into two cells at columns 0 and 1, because column -1
        // does not exist; the corner L gains (73, 48), born with three neighbours, and becomes a
        // block.
        var scene = Run(new Scene(), "ClearAll", "click 10 0", "click 11 0", "click 12 0", "click 73 49", "click 74 48", "click 74 49", "NextStep");
        Assert.Equal(At(11, 0, "oo").Concat(At(73, 48, "oo", "oo")), Live(scene));
    }
}
