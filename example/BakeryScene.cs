using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the bakery scripts: builds the scene in code as a scene file would set
/// it, runs its frames through the engine stand-in, feeds it the mouse and prints the screen.
/// </summary>
public class BakeryScene
{
    /// <summary>
    /// Seconds a frame; a power of two, so the 0.25 s simulation steps come out exact.
    /// </summary>
    public const float FrameTime = 0.0625f;

    public const string Legend = "Map: . Idle  b Baking  R Ready  S Smoking  F OnFire  x Broken  # Obstacle;"
        + " after it A agent, * destination marker, ^ hovered.";

    /// <summary>
    /// The obstacles: a wall at x = 4 that a walk along the bottom row must go round at y = 4.
    /// </summary>
    public static readonly Vector2Int[] Wall = { new Vector2Int(4, 0), new Vector2Int(4, 1), new Vector2Int(4, 2), new Vector2Int(4, 3) };

    private static readonly Dictionary<string, char> mapLetters = new Dictionary<string, char>
    {
        { "Idle", '.' }, { "Baking", 'b' }, { "Ready", 'R' }, { "Smoking", 'S' }, { "OnFire", 'F' },
        { "Paused", 'p' }, { "Broken", 'x' }, { "Obstacle", '#' }
    };

    public readonly GameObject Agent;
    public readonly AgentMovement Movement;
    public readonly GameObject MenuPanel;
    public readonly GameObject RetrievePanel;
    public readonly GameObject ExtinguishPanel;
    public readonly TMP_Text CoordinateText;
    public readonly TMP_Text TimerText;
    public readonly TMP_Text StatusText;

    private readonly Camera camera;
    private readonly Transform buttonContainer;
    private readonly List<Button> panelButtons = new List<Button>();

    /// <summary>
    /// Unloads any earlier scene, builds this one and runs its first frame, where Start runs.
    /// </summary>
    public BakeryScene()
    {
        EngineLoop.UnloadScene();
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(4.5f, 10f, 2f);
        camera = cameraObject.AddComponent<Camera>();
        camera.pixelWidth = 800;
        camera.pixelHeight = 400;
        camera.orthographicSize = 4f;

        // Prefabs stay out of the running scene under an inactive root.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject ovenPrefab = Child("OvenCell", prefabs.transform);
        Renderer renderer = ovenPrefab.AddComponent<Renderer>();
        ovenPrefab.AddComponent<BoxCollider>();
        OvenCell oven = ovenPrefab.AddComponent<OvenCell>();
        Set(oven, "ovenRenderer", renderer);
        Set(oven, "hoverObject", Child("Hover", ovenPrefab.transform, false));
        Set(oven, "destinationMarker", Child("DestinationMarker", ovenPrefab.transform, false));
        // One material a state, named after it, in the fields idleMaterial to obstacleMaterial.
        foreach (string state in mapLetters.Keys)
        {
            Material material = new Material(state);
            Set(oven, state.Substring(0, 1).ToLowerInvariant() + state.Substring(1) + "Material", material);
            if (state == "Idle")
            {
                renderer.material = material;
            }
        }

        BakeryGridManager grid = new GameObject("BakeryGridManager").AddComponent<BakeryGridManager>();
        Set(grid, "ovenCellPrefab", ovenPrefab);
        Set(grid, "obstaclePrefabs", new[] { Child("Obstacle", prefabs.transform) });
        Set(grid, "obstaclePositions", new List<Vector2Int>(Wall));

        Agent = new GameObject("Agent");
        Movement = Agent.AddComponent<AgentMovement>();
        AgentCookingController cooking = Agent.AddComponent<AgentCookingController>();

        // The UI lies on an overlay canvas in screen pixels: the grid fills x 150 to 650 and
        // y 75 to 325 of the 800 x 400 screen, and the menu panel stands to its right. Behaviours
        // update in the order they are added, so the cell selector sees a click before the menu
        // that it may close frees the agent from Working.
        Transform canvas = new GameObject("Canvas").transform;
        CoordinateText = Text("CoordinateText", canvas);
        Set(canvas.gameObject.AddComponent<CellSelector>(), "coordinateText", CoordinateText);
        TimerText = Text("TimerText", canvas);
        StatusText = Text("StatusText", canvas);
        OvenHoverUIController hoverUI = canvas.gameObject.AddComponent<OvenHoverUIController>();
        Set(hoverUI, "countdownTimerText", TimerText);
        Set(hoverUI, "resultStatusText", StatusText);

        MenuPanel = Child("MenuPanel", canvas, true, typeof(RectTransform));
        MenuPanel.transform.position = new Vector3(725f, 200f, 0f);
        ((RectTransform)MenuPanel.transform).sizeDelta = new Vector2(140f, 380f);
        buttonContainer = Child("Buttons", MenuPanel.transform).transform;
        GameObject buttonPrefab = Child("ItemButton", prefabs.transform, true, typeof(Button));
        Text("Label", buttonPrefab.transform);
        BakeryCookingMenu menu = canvas.gameObject.AddComponent<BakeryCookingMenu>();
        Set(menu, "menuPanel", MenuPanel);
        Set(menu, "buttonContainer", buttonContainer);
        Set(menu, "bakeryItemButtonPrefab", buttonPrefab);

        OvenButtonAction ovenButtons = canvas.gameObject.AddComponent<OvenButtonAction>();
        RetrievePanel = Panel("RetrievePanel", "Retrieve", ovenButtons.OnRetrieveButtonPressed, canvas);
        ExtinguishPanel = Panel("ExtinguishPanel", "Extinguish", ovenButtons.OnExtinguishButtonPressed, canvas);
        Set(cooking, "retrieveUIPanel", RetrievePanel);
        Set(cooking, "extinguishUIPanel", ExtinguishPanel);

        EngineLoop.Step(FrameTime);
    }

    /// <summary>
    /// Sets a private serialized field, as the scene file would.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static GameObject Child(string name, Transform parent, bool active = true, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent, false);
        child.SetActive(active);
        return child;
    }

    private static TMP_Text Text(string name, Transform parent) => Child(name, parent).AddComponent<TMP_Text>();

    /// <summary>
    /// A hidden panel holding one labelled button that calls the action.
    /// </summary>
    private GameObject Panel(string name, string label, Action action, Transform canvas)
    {
        GameObject panel = Child(name, canvas, false);
        Button button = Child(label + "Button", panel.transform, true, typeof(Button)).GetComponent<Button>();
        Text("Label", button.transform).text = label;
        button.onClick.AddListener(action);
        panelButtons.Add(button);
        return panel;
    }

    /// <summary>
    /// Plays one command and returns the screen after it, or one line saying what was wrong.
    /// </summary>
    public string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        if (words.Length == 3 && (verb == "hover" || verb == "click" || verb == "rclick" || verb == "reset")
            && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
        {
            if (verb == "reset")
            {
                OvenCell[,] cells = BakeryGridManager.Instance.grid;
                if (x < 0 || x >= cells.GetLength(0) || y < 0 || y >= cells.GetLength(1))
                {
                    return $"No cell ({x}, {y}) to reset.\n";
                }
                // ResetOven has no caller in the scripts; the host calls it, as a reset button would.
                cells[x, y].ResetOven();
            }
            else
            {
                float pitch = BakeryGridManager.Instance.CellWidth + BakeryGridManager.Instance.Spacing;
                Input.mousePosition = camera.WorldToScreenPoint(new Vector3(x * pitch, 0f, y * pitch));
                if (verb != "hover")
                {
                    Input.PressMouseButton(verb == "click" ? 0 : 1);
                }
            }
            EngineLoop.Step(FrameTime);
        }
        else if (verb == "press" && words.Length > 1)
        {
            string label = command.Substring(command.IndexOf(verb) + verb.Length).Trim();
            Button button = ShownButtons().Find(shown => shown.GetComponentInChildren<TMP_Text>().text == label);
            if (button == null)
            {
                return $"No button labelled {label} is shown.\n";
            }
            button.onClick.Invoke();
            EngineLoop.Step(FrameTime);
        }
        else if (verb == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
            {
                EngineLoop.Step(FrameTime);
            }
        }
        else
        {
            return $"Unknown command: {command}\n";
        }
        return Screen();
    }

    private List<Button> ShownButtons()
    {
        List<Button> shown = new List<Button>(panelButtons);
        foreach (Transform child in buttonContainer)
        {
            shown.Add(child.GetComponent<Button>());
        }
        return shown.FindAll(button => button.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// What the screen shows: the texts, the agent, the menu or panel, and a map of the grid.
    /// </summary>
    public string Screen()
    {
        BakeryGridManager grid = BakeryGridManager.Instance;
        StringBuilder screen = new StringBuilder();
        screen.AppendLine($"{CoordinateText.text} | timer {TimerText.text} | status {StatusText.text}");
        Vector3 agentPosition = Agent.transform.position;
        OvenCell agentCell = grid.GetCellAtWorldPosition(agentPosition);
        screen.AppendLine(FormattableString.Invariant($"Agent at ({agentPosition.x:F2}, {agentPosition.z:F2}), {Movement.CurrentState}"));
        if (MenuPanel.activeInHierarchy)
        {
            List<string> labels = new List<string>();
            foreach (Transform button in buttonContainer)
            {
                labels.Add(button.GetComponentInChildren<TMP_Text>().text);
            }
            screen.AppendLine("Menu: " + string.Join(", ", labels));
        }
        foreach (GameObject panel in new[] { RetrievePanel, ExtinguishPanel })
        {
            if (panel.activeInHierarchy)
            {
                screen.AppendLine("Panel: " + panel.name);
            }
        }
        screen.Append("   ");
        for (int x = 0; x < grid.GridWidth; x++)
        {
            screen.Append(x).Append("  ");
        }
        screen.AppendLine();
        for (int y = grid.GridHeight - 1; y >= 0; y--)
        {
            screen.Append(y).Append("  ");
            for (int x = 0; x < grid.GridWidth; x++)
            {
                OvenCell cell = grid.grid[x, y];
                char mark = cell == agentCell ? 'A'
                    : cell.transform.GetChild(1).gameObject.activeSelf ? '*'
                    : cell.transform.GetChild(0).gameObject.activeSelf ? '^' : ' ';
                screen.Append(mapLetters[cell.GetComponent<Renderer>().material.name]).Append(mark).Append(' ');
            }
            screen.AppendLine();
        }
        return screen.ToString();
    }
}
