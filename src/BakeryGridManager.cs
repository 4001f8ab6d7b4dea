using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Singleton that builds the oven grid, places obstacles and advances every oven on a fixed
/// simulation step.
/// </summary>
public class BakeryGridManager : MonoBehaviour
{
    public static BakeryGridManager Instance { get; private set; }

    [Header("Grid Dimensions")]
    [SerializeField] private int gridWidth = 10;
    [SerializeField] private int gridHeight = 5;

    [Header("Cell Size & Spacing")]
    [SerializeField] private float cellWidth = 1.0f;
    [SerializeField] private float cellHeight = 1.0f;
    [SerializeField] private float spacing;

    [Header("Prefabs & UI")]
    [SerializeField] private GameObject ovenCellPrefab;
    [SerializeField] private TMP_Text dayText;
    [SerializeField] private TMP_Text orderProgressText;

    [Header("Simulation Settings")]
    [SerializeField] private float simulationStepRate = 0.25f;
    [SerializeField] private List<Vector2Int> obstaclePositions = new List<Vector2Int>();
    private float simulationStepTimer = 0f;

    [Header("Obstacles")]
    [SerializeField] private GameObject[] obstaclePrefabs;

    // 2D array to hold references to each OvenCell
    public OvenCell[,] grid;

    // Public properties to expose grid dimensions and cell sizes.
    public int GridWidth { get { return gridWidth; } }
    public int GridHeight { get { return gridHeight; } }
    public float CellWidth { get { return cellWidth; } }
    public float Spacing { get { return spacing; } }
    private void Awake()
    {
        // A second manager destroys itself so Instance always refers to the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {
        GenerateGrid();
        // Obstacles need the grid array, so the grid is generated first.
        PlaceObstacles();
    }

    private void Update()
    {
        // Advance simulation timer
        simulationStepTimer -= Time.deltaTime;
        // The timer starts at 0, so the first step runs on the first frame; later steps run at
        // most once per frame, and a long frame still advances ovens by only simulationStepRate.
        if (simulationStepTimer <= 0f)
        {
            SimulationStep();
            simulationStepTimer = simulationStepRate;
        }
    }

    /// <summary>
    /// Instantiates and positions all OvenCell prefabs in the grid.
    /// </summary>
    public void GenerateGrid()
    {
        // Destroy any previously generated grid children.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate clears children right away, so the new cells are not mixed with old
            // ones.
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        // Initialize 2D grid array
        grid = new OvenCell[gridWidth, gridHeight];

        // Generate cells
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                // Calculate local position using the manager's local space.
                Vector3 localPos = new Vector3((cellWidth + spacing) * x, 0f, (cellHeight + spacing) * y);
                GameObject cellObj = Instantiate(ovenCellPrefab, transform.TransformPoint(localPos), transform.rotation, transform);

                // Scale the cell.
                cellObj.transform.localScale = new Vector3(cellWidth, 1, cellHeight);

                // Get the OvenCell component.
                OvenCell ovenCell = cellObj.GetComponent<OvenCell>();
                if (ovenCell != null)
                {
                    ovenCell.SetGridPosition(x, y);
                }
                // A prefab without OvenCell leaves a null entry, which pathfinding and
                // SimulationStep will then dereference.
                grid[x, y] = ovenCell;
            }
        }
    }

    /// <summary>
    /// Marks the cells at obstaclePositions as non-walkable.
    /// </summary>
    public void PlaceObstacles()
    {
        foreach (Vector2Int pos in obstaclePositions)
        {
            if (pos.x >= 0 && pos.x < gridWidth && pos.y >= 0 && pos.y < gridHeight)
            {
                // Calculate local position using the manager's local space.
                Vector3 localPos = new Vector3((cellWidth + spacing) * pos.x, 0f, (cellHeight + spacing) * pos.y);
                // obstaclePrefabs must be non-empty whenever a position is in range; out-of-range
                // positions are skipped.
                Instantiate(obstaclePrefabs[Random.Range(0, obstaclePrefabs.Length)], transform.TransformPoint(localPos), transform.rotation, transform);
                grid[pos.x, pos.y].SetAsObstacle(true);
            }
        }
    }

    /// <summary>
    /// Iterates through each OvenCell every “simulationStepRate” seconds
    /// to advance baking timers and check overcook conditions.
    /// </summary>
    private void SimulationStep()
    {
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                // Each oven advances by the nominal step length, not the real time elapsed.
                grid[x, y].UpdateOvenState(simulationStepRate);
            }
        }
    }

    /// <summary>
    /// Converts a world position to the corresponding OvenCell by iterating over all cells.
    /// Returns null if no cell is found.
    /// </summary>
    public OvenCell GetCellAtWorldPosition(Vector3 worldPos)
    {
        // Assuming each cell is a quad of predefined width and height.
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                OvenCell cell = grid[x, y];
                if (cell != null)
                {
                    // The test uses world cell centres and unscaled half sizes; with spacing,
                    // points in the gaps between cells return null.
                    float halfW = cellWidth / 2f;
                    float halfH = cellHeight / 2f;
                    Vector3 cellPos = cell.transform.position;
                    if (worldPos.x >= cellPos.x - halfW && worldPos.x <= cellPos.x + halfW &&
                        worldPos.z >= cellPos.z - halfH && worldPos.z <= cellPos.z + halfH)
                    {
                        return cell;
                    }
                }
            }
        }
        return null;
    }    

    /// <summary>
    /// Ignites the four orthogonal neighbours of a burning cell; obstacles and cells already on
    /// fire or broken are left alone.
    /// </summary>
    public void SpreadFire(Vector2Int fireCellPosition)
    {
        // Define neighbor offsets: Right, Left, Up, Down.
        int[] dx = { 1, -1, 0, 0 };
        int[] dy = { 0, 0, 1, -1 };

        for (int i = 0; i < dx.Length; i++)
        {
            int neighborX = fireCellPosition.x + dx[i];
            int neighborY = fireCellPosition.y + dy[i];

            // Check if neighbor is within grid bounds.
            if (neighborX >= 0 && neighborX < gridWidth && neighborY >= 0 && neighborY < gridHeight)
            {
                OvenCell neighborCell = grid[neighborX, neighborY];
                // Only spread fire if it is walkable and not already on fire or broken.
                if (neighborCell != null &&
                    neighborCell.isWalkable &&
                    neighborCell.State != OvenState.OnFire &&
                    neighborCell.State != OvenState.Broken)
                {
                    neighborCell.Ignite();
                }
            }
        }
    }
}
