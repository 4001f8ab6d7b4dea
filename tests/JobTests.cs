/*
 * Plays the bakery game end to end, as a player would, by sending text commands to a fresh
 * BakeryScene: hover, click, rclick, press, wait and reset. Each test then checks the grid cells,
 * the agent and the on-screen texts. The helpers read a cell straight from
 * BakeryGridManager.Instance.grid: its renderer's material name, and whether child 0 (hover) or
 * child 1 (mark) is active. Play runs commands in order and fails the test on any command the
 * scene rejects. Timed rules are checked by waiting to just before and just after each threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, played through the host example's scene as a player would,
/// then the rules that the jobs rest on. Each test builds a fresh scene.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit creates a new instance of the test class for each test, so every test gets its own
    /// scene from this initializer.
    /// </summary>
    private readonly BakeryScene scene = new BakeryScene();

    /// <summary>
    /// Indexed [x, y], with x from 0 to 9 and y from 0 to 4, as Job1 checks.
    /// </summary>
    private static OvenCell Cell(int x, int y) => BakeryGridManager.Instance.grid[x, y];

    private static string Material(int x, int y) => Cell(x, y).GetComponent<Renderer>().material.name;

    private static bool Hovered(int x, int y) => Cell(x, y).transform.GetChild(0).gameObject.activeSelf;

    private static bool Marked(int x, int y) => Cell(x, y).transform.GetChild(1).gameObject.activeSelf;

    private AgentMovement.AgentState AgentState => scene.Movement.CurrentState;

    private Vector3 AgentPosition => scene.Agent.transform.position;

    /// <summary>
    /// Plays the commands, each of which must be understood, and returns the last screen.
    /// </summary>
    private string Play(params string[] commands)
    {
        // Starts empty, so Play with no commands returns "".
        string screen = "";
        foreach (string command in commands)
        {
            screen = scene.Run(command);
            // The screen needs at least two lines, and the second must begin "Agent at"; any other
            // reply fails the test here.
            Assert.StartsWith("Agent at", screen.Split('\n')[1]);
        }
        return screen;
    }

    [Fact]
    public void Job1_StartBuildsTheGridAndItsObstacles()
    {
        // Children without an OvenCell are the obstacle placeholders. Their positions, in child
        // order, must match Wall's order, with each (x, y) placed at (x, 0, y).
        List<Vector3> placeholders = new List<Vector3>();
        foreach (Transform child in BakeryGridManager.Instance.transform)
        {
            if (child.GetComponent<OvenCell>() == null)
            {
                placeholders.Add(child.position);
            }
        }
        Assert.Equal(Array.ConvertAll(BakeryScene.Wall, wall => new Vector3(wall.x, 0f, wall.y)), placeholders);
        // 10 columns by 5 rows gives 50 cells.
        Assert.Equal(50, BakeryGridManager.Instance.grid.Length);
        for (int x = 0; x < 10; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                // A cell is an obstacle exactly when its coordinates appear in Wall.
                bool obstacle = Array.IndexOf(BakeryScene.Wall, new Vector2Int(x, y)) >= 0;
                Assert.Equal((x, y), (Cell(x, y).gridX, Cell(x, y).gridY));
                Assert.Equal(new Vector3(x, 0f, y), Cell(x, y).transform.position);
                Assert.Equal(!obstacle, Cell(x, y).isWalkable);
                Assert.Equal(obstacle ? "Obstacle" : "Idle", Material(x, y));
            }
        }
        // The grid is laid out in the manager's space, so it moves with the manager.
        BakeryGridManager.Instance.transform.position = new Vector3(2f, 0f, -3f);
        // Regenerating after the move shifts every cell by (2, 0, -3). For example, (7, 4) lands
        // at (9, 0, 1).
        BakeryGridManager.Instance.GenerateGrid();
        BakeryGridManager.Instance.PlaceObstacles();
        Assert.Equal(new Vector3(9f, 0f, 1f), Cell(7, 4).transform.position);
        // Child 50 is the first placeholder after the 50 cells. At (6, 0, -3), less the offset, it
        // sits on (4, 0).
        Assert.Equal(new Vector3(6f, 0f, -3f), BakeryGridManager.Instance.transform.GetChild(50).position);
    }

    [Fact]
    public void Job2_HoverShowsTheCellAndFollowsThePointer()
    {
        Play("hover 2 3");
        Assert.Equal("Cell: (2, 3)", scene.CoordinateText.text);
        Assert.True(Hovered(2, 3));
        Play("hover 7 1");
        Assert.Equal("Cell: (7, 1)", scene.CoordinateText.text);
        Assert.False(Hovered(2, 3));
        Assert.True(Hovered(7, 1));
        // A pointer off the grid clears the readout and removes the last highlight.
        Play("hover -2 -2");
        Assert.Equal("", scene.CoordinateText.text);
        Assert.False(Hovered(7, 1));
    }

    [Fact]
    public void Job3_HoverReadoutShowsTheHoveredOvensTimerAndStatus()
    {
        // A Cookie shows 4.0s at the press. The timer is shown to one decimal place and counts
        // down, so it reads 3.0s after one second.
        Play("rclick 0 0", "press Cookie", "hover 0 0");
        Assert.Equal(("4.0s", "Cooking"), (scene.TimerText.text, scene.StatusText.text));
        Play("wait 1");
        Assert.Equal(("3.0s", "Cooking"), (scene.TimerText.text, scene.StatusText.text));
        Play("hover 1 0");
        // An empty oven shows a blank timer and "Empty".
        Assert.Equal(("", "Empty"), (scene.TimerText.text, scene.StatusText.text));
    }

    [Fact]
    public void Job4_ClickWalksAShortestPathRoundTheWall()
    {
        Play("click 8 0");
        Assert.True(Marked(8, 0));
        List<OvenCell> visited = new List<OvenCell> { Cell(0, 0) };
        // Frames of 0.0625 s, capped at 200 frames (12.5 s), so a walk that never ends still stops
        // the loop.
        for (int frame = 0; frame < 200 && AgentState == AgentMovement.AgentState.Walking; frame++)
        {
            Play("wait 0.0625");
            OvenCell at = BakeryGridManager.Instance.GetCellAtWorldPosition(AgentPosition);
            if (at != visited[visited.Count - 1])
            {
                Assert.True(at.isWalkable);
                // Each new cell must be one grid step from the last, with a Manhattan distance of
                // 1, so no diagonal moves or skipped cells are allowed.
                Assert.Equal(1, Math.Abs(at.gridX - visited[visited.Count - 1].gridX) + Math.Abs(at.gridY - visited[visited.Count - 1].gridY));
                visited.Add(at);
            }
        }
        // Up to the gap at y = 4, across and down again: 8 + 4 + 4 steps.
        Assert.Equal(17, visited.Count);
        // Start cell plus 16 steps makes 17 cells, with the target last.
        Assert.Equal(Cell(8, 0), visited[16]);
        Assert.Equal(AgentMovement.AgentState.Idle, AgentState);
        // Arriving clears the target's mark.
        Assert.False(Marked(8, 0));
        // Arrived from the left, short of the centre, the agent still counts as on its cell.
        Play("click 9 0", "wait 1", "click 8 0", "wait 1");
        Assert.Equal(Cell(8, 0), BakeryGridManager.Instance.GetCellAtWorldPosition(AgentPosition));
    }

    [Fact]
    public void Job4_NoRouteOrAClickWhileWorkingLeavesTheAgentWhereItIs()
    {
        // (4, 0) is an obstacle that Job9 confirms, so this click finds no route and the agent
        // stays at the origin.
        Play("click 4 0", "wait 1");
        Assert.Equal(new Vector3(0f, 0f, 0f), AgentPosition);
        Assert.Equal(AgentMovement.AgentState.Idle, AgentState);
        // While the menu holds the agent Working this click walks nowhere; it also closes the menu.
        Play("rclick 0 0", "click 2 0", "wait 1");
        Assert.Equal(new Vector3(0f, 0f, 0f), AgentPosition);
        Assert.False(Marked(2, 0));
    }

    [Fact]
    public void Job5_CookingMenuBakesTheChosenItemAndFreesTheAgent()
    {
        // The agent stands on (0, 0), so right-clicking any other cell opens no menu.
        Play("rclick 1 0");
        Assert.False(scene.MenuPanel.activeSelf);
        Assert.Contains("Menu: Bread, Cake, Croissant, Cookie, Doughnut, Bagel", Play("rclick 0 0"));
        Assert.Equal(AgentMovement.AgentState.Working, AgentState);
        // Set before the press, so the bake that the press starts runs with this speed.
        Cell(0, 0).cookingSpeed = 2f;
        Play("press Cake");
        Assert.Equal(OvenState.Baking, Cell(0, 0).State);
        Assert.Equal("Cake", Cell(0, 0).currentBakeryItem.itemName);
        Assert.InRange(Cell(0, 0).bakeTimer, 6.75f, 7f);
        Assert.Equal(AgentMovement.AgentState.Idle, AgentState);
        Assert.False(scene.MenuPanel.activeSelf);
    }

    [Fact]
    public void Job5_ClickOutsideClosesTheMenuWithoutBaking()
    {
        Play("rclick 0 0", "click 5 2");
        Assert.False(scene.MenuPanel.activeSelf);
        Assert.Equal(OvenState.Idle, Cell(0, 0).State);
        Assert.Equal(AgentMovement.AgentState.Idle, AgentState);
        // Opening it again replaces the old buttons rather than adding to them.
        Assert.Contains("Menu: Bread, Cake, Croissant, Cookie, Doughnut, Bagel\n", Play("rclick 0 0"));
    }

    [Fact]
    public void Job6_BakingRunsThroughItsStatesByItself()
    {
        // Cumulative times: Ready at 4 s, Smoking at 8, OnFire at 13, spreading to (1, 0) and (0,
        // 1) at 17, and Broken at 22. Each pair of rows straddles one threshold by 0.25 s.
        Play("rclick 0 0", "press Cookie", "hover 0 0");
        // Steps of 0.25 s: the bake ends 4 s after the press, Smoking 4 s later, the fire 5 s
        // after that, it spreads at 4 s and breaks the oven at 9 s.
        (string Wait, string Material, string Status, string Neighbours)[] stages =
        {
            ("3.75", "Baking", "Cooking", "Idle"), ("0.25", "Ready", "Perfect Bake", "Idle"),
            ("3.75", "Ready", "Perfect Bake", "Idle"), ("0.25", "Smoking", "Overcooked", "Idle"),
            ("4.75", "Smoking", "Overcooked", "Idle"), ("0.25", "OnFire", "Fire", "Idle"),
            ("3.75", "OnFire", "Fire", "Idle"), ("0.25", "OnFire", "Fire", "OnFire"),
            ("4.75", "OnFire", "Fire", "OnFire"), ("0.25", "Broken", "Broken", "OnFire")
        };
        foreach ((string wait, string material, string status, string neighbours) in stages)
        {
            Play("wait " + wait);
            Assert.Equal((material, status), (Material(0, 0), scene.StatusText.text));
            Assert.Equal((neighbours, neighbours), (Material(1, 0), Material(0, 1)));
        }
    }

    [Fact]
    public void Job7_RetrieveEmptiesTheAgentsReadyOven()
    {
        // The agent reaches (2, 0) within the first second. After 4.5 s the Cookie is Ready but
        // not yet Smoking. Right-clicking (3, 0), which is not the agent's cell, opens nothing.
        Play("click 2 0", "wait 1", "rclick 2 0", "press Cookie", "wait 4.5", "rclick 3 0");
        Assert.False(scene.RetrievePanel.activeSelf);
        Assert.Contains("Panel: RetrievePanel", Play("rclick 2 0"));
        Play("press Retrieve");
        Assert.Equal((OvenState.Idle, "Idle", null), (Cell(2, 0).State, Material(2, 0), Cell(2, 0).currentBakeryItem));
    }

    [Fact]
    public void Job8_ExtinguishBreaksTheAgentsBurningOvenAndStopsTheFire()
    {
        // 13.5 s is past the 13 s fire but before the 17 s spread.
        Play("rclick 0 0", "press Cookie", "wait 13.5");
        Assert.Contains("Panel: ExtinguishPanel", Play("rclick 0 0"));
        // The extra 5 s run past the time the fire would have spread, so neighbours still Idle
        // prove it stopped.
        Play("press Extinguish", "wait 5");
        Assert.Equal((OvenState.Broken, "Broken"), (Cell(0, 0).State, Material(0, 0)));
        Assert.Equal(("Idle", "Idle"), (Material(1, 0), Material(0, 1)));
    }

    [Fact]
    public void Job9_ResetEmptiesAWalkableOvenAndLeavesAnObstacle()
    {
        Play("rclick 0 0", "press Cookie", "wait 5");
        Assert.Equal(OvenState.Ready, Cell(0, 0).State);
        // Resetting the obstacle at (4, 0) leaves it an obstacle and unwalkable.
        Play("reset 0 0", "reset 4 0");
        Assert.Equal((OvenState.Idle, "Idle", 0f, 0f), (Cell(0, 0).State, Material(0, 0), Cell(0, 0).bakeTimer, Cell(0, 0).outcomeTimer));
        Assert.Null(Cell(0, 0).currentBakeryItem);
        Assert.Equal(("Obstacle", false), (Material(4, 0), Cell(4, 0).isWalkable));
    }

    [Fact]
    public void FireSpreadSkipsObstaclesAndBrokenOvens()
    {
        Cell(3, 1).Ignite();
        // Interacting with the burning oven leaves it Broken, as the assertion below expects.
        Cell(3, 1).Interact();
        Cell(3, 0).Ignite();
        // Four seconds after (3, 0) ignites, the fire reaches (2, 0) but skips the obstacle at (4,
        // 0) and the broken oven at (3, 1).
        Play("wait 4");
        Assert.Equal(("OnFire", "Obstacle", "Broken"), (Material(2, 0), Material(4, 0), Material(3, 1)));
        Assert.Equal(OvenState.Idle, Cell(4, 0).State);
    }

    [Fact]
    public void AnItemPickedForAnOvenNoLongerIdleIsNotBaked()
    {
        Play("rclick 0 0");
        // Fire reaches the oven while its menu is open.
        Cell(0, 0).Ignite();
        // The oven is no longer Idle when the item is picked, so no item is assigned, yet the
        // agent is still released.
        Play("press Bread");
        Assert.Equal((OvenState.OnFire, null), (Cell(0, 0).State, Cell(0, 0).currentBakeryItem));
        Assert.Equal(AgentMovement.AgentState.Idle, AgentState);
    }
}
