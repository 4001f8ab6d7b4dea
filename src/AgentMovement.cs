using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the agent along an A* path over the bakery grid and tracks whether it is idle, walking or
/// working.
/// </summary>
public class AgentMovement : MonoBehaviour
{
    [Header("Pathfinding Settings")]
    [Tooltip("Speed at which the agent moves.")]
    public float moveSpeed = 3f;

    public Vector2Int targetGridPosition;

    private List<OvenCell> path;
    private int currentPathIndex;
    private OvenCell destinationCell;

    // This property is used to indicate the agent is occupied cooking.
    public AgentState CurrentState { get; private set; }

    private void Update()
    {
        if (CurrentState == AgentState.Working)
        {
            // When agent is working, do not move.
            return;
        }

        if (path != null && path.Count > 0 && currentPathIndex < path.Count)
        {
            // Get target world position from the OvenCell
            Vector3 targetPos = path[currentPathIndex].transform.position;
            transform.position = Vector3.MoveTowards(transform.position, targetPos, moveSpeed * Time.deltaTime);

            // Waypoints count as reached within 0.1 units, so the agent stops slightly short of
            // each cell centre.
            if (Vector3.Distance(transform.position, targetPos) < 0.1f)
            {
                currentPathIndex++;
            }
            CurrentState = AgentState.Walking;
        }
        else if (CurrentState != AgentState.Working)
        {
            CurrentState = AgentState.Idle;
        }

        // Check if the agent has reached the destination cell
        if (path != null && currentPathIndex >= path.Count && destinationCell != null)
        {
            // Hide destination marker
            destinationCell.HideDestinationMarker();
            // Clear the destinationCell reference so the marker isn’t re-shown
            destinationCell = null;

            path = null;
            CurrentState = AgentState.Idle;
        }
    }

    /// <summary>
    /// Called by external scripts (e.g., CellSelector) to move the agent.
    /// </summary>
    public void SetTarget(Vector2Int target, OvenCell destCell)
    {
        // Do not allow target reassignment if agent is working.
        if (CurrentState == AgentState.Working)
        {
            // A click during Working is ignored entirely, so the old destination and path are
            // kept.
            return;
        }
        targetGridPosition = target;

        // Set destinationCell reference
        destinationCell = destCell;

        Vector2Int currentGridPos = GetGridCoordinateFromWorldPosition(transform.position);
        // FindPath returns an empty list when there is no route; Update then falls through to
        // Idle.
        path = FindPath(currentGridPos, targetGridPosition);
        currentPathIndex = 0;
        CurrentState = AgentState.Walking;
    }

    public void SetAgentState(AgentState newState)
    {
        // Setting Working drops the path, so after returning to Idle the agent does not resume its
        // previous walk.
        CurrentState = newState;
        if (newState == AgentState.Working)
        {
            // When the agent is working, clear any movement target and hide its marker.
            path = null;
            if (destinationCell != null)
            {
                destinationCell.HideDestinationMarker();
                destinationCell = null;
            }
        }
    }


    /// <summary>
    /// Rounds the offset by the cell pitch: with cellWidth 1 and spacing 0.5, x = 2.2 gives index
    /// 1. The z axis also uses cellWidth, not cellHeight.
    /// </summary>
    Vector2Int GetGridCoordinateFromWorldPosition(Vector3 worldPos)
    {
        // Compute the grid cell index from world position
        Vector3 offset = BakeryGridManager.Instance.transform.position;
        float cellWidth = BakeryGridManager.Instance.CellWidth;
        float spacing = BakeryGridManager.Instance.Spacing;
        int x = Mathf.RoundToInt((worldPos.x - offset.x) / (cellWidth + spacing));
        int y = Mathf.RoundToInt((worldPos.z - offset.z) / (cellWidth + spacing));
        return new Vector2Int(x, y);
    }

    /// <summary>
    /// A simple grid–based A* pathfinding algorithm.
    /// Assumes the grid is stored in BakeryGridManager.Instance.grid and that non-walkable nodes are obstacles.
    /// </summary>
    private List<OvenCell> FindPath(Vector2Int start, Vector2Int goal)
    {
        // start and goal index the arrays directly, so an agent outside the grid raises an
        // out-of-range exception.
        OvenCell[,] gridCells = BakeryGridManager.Instance.grid;
        int gridWidth = BakeryGridManager.Instance.GridWidth;
        int gridHeight = BakeryGridManager.Instance.GridHeight;

        // Initialize nodes for pathfinding
        Node[,] nodes = new Node[gridWidth, gridHeight];
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                nodes[x, y] = new Node
                {
                    gridX = x,
                    gridY = y,
                    // Walkable if the cell is walkable
                    isWalkable = gridCells[x, y].isWalkable,
                    gCost = int.MaxValue,
                    hCost = 0,
                    parent = null
                };
            }
        }

        List<Node> openList = new List<Node>();
        HashSet<Node> closedList = new HashSet<Node>();

        Node startNode = nodes[start.x, start.y];
        Node goalNode = nodes[goal.x, goal.y];

        startNode.gCost = 0;
        startNode.hCost = GetDistance(startNode, goalNode);
        openList.Add(startNode);

        while (openList.Count > 0)
        {
            // Get node with lowest fCost in openList
            Node currentNode = openList[0];
            // Linear scan of the open list; ties on fCost prefer the node closer to the goal.
            for (int i = 1; i < openList.Count; i++)
            {
                if (openList[i].fCost < currentNode.fCost || 
                   (openList[i].fCost == currentNode.fCost && openList[i].hCost < currentNode.hCost))
                {
                    currentNode = openList[i];
                }
            }

            openList.Remove(currentNode);
            closedList.Add(currentNode);

            // Check if we have reached the target node
            if (currentNode == goalNode)
            {
                return RetracePath(startNode, goalNode, gridCells);
            }

            foreach (Node neighbor in GetNeighbors(currentNode, nodes, gridWidth, gridHeight))
            {
                if (!neighbor.isWalkable || closedList.Contains(neighbor))
                {
                    continue;
                }

                int tentativeGCost = currentNode.gCost + GetDistance(currentNode, neighbor);
                // With unit step costs and the Manhattan heuristic, the first path found is a
                // shortest 4-way path.
                if (tentativeGCost < neighbor.gCost || !openList.Contains(neighbor))
                {
                    neighbor.gCost = tentativeGCost;
                    neighbor.hCost = GetDistance(neighbor, goalNode);
                    neighbor.parent = currentNode;
                    if (!openList.Contains(neighbor))
                    {
                        openList.Add(neighbor);
                    }
                }
            }
        }
        // Return an empty path if no route exists.
        return new List<OvenCell>();
    }

    /// <summary>
    /// Retraces the path from the end node to the start node by following parent pointers,
    /// and converts the path from nodes to OvenCell references.
    /// </summary>
    private List<OvenCell> RetracePath(Node startNode, Node endNode, OvenCell[,] gridCells)
    {
        List<OvenCell> path = new List<OvenCell>();
        Node current = endNode;
        // The start cell is excluded from the path, so a goal equal to the start yields an empty
        // path.
        while (current != startNode)
        {
            path.Add(gridCells[current.gridX, current.gridY]);
            current = current.parent;
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Retrieves neighbor nodes (4-directional).
    /// </summary>
    private IEnumerable<Node> GetNeighbors(Node node, Node[,] nodes, int gridW, int gridH)
    {
        List<Node> neighbors = new List<Node>();
        int x = node.gridX;
        int y = node.gridY;

        if (x - 1 >= 0) neighbors.Add(nodes[x - 1, y]);
        if (x + 1 < gridW) neighbors.Add(nodes[x + 1, y]);
        if (y - 1 >= 0) neighbors.Add(nodes[x, y - 1]);
        if (y + 1 < gridH) neighbors.Add(nodes[x, y + 1]);

        return neighbors;
    }

    /// <summary>
    /// Returns the Manhattan distance between two nodes.
    /// </summary>
    private int GetDistance(Node a, Node b)
    {
        int dx = Mathf.Abs(a.gridX - b.gridX);
        int dy = Mathf.Abs(a.gridY - b.gridY);
        // Manhattan distance matches the 4-way moves, so the heuristic never overestimates.
        return dx + dy;
    }

    /// <summary>
    /// Simple class that represents a node in the search algorithm.
    /// </summary>
    public class Node
    {
        public int gridX;
        public int gridY;
        public bool isWalkable;
        
        public int gCost;
        public int hCost;
        public int fCost { get { return gCost + hCost; } }

        public Node parent;
    }

    public enum AgentState {
        Idle,
        Walking,
        Working
    }
}
