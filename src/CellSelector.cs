/*
 * Tracks the oven cell under the mouse and sends the agent to it on left-click. Each frame a
 * physics raycast finds the cell, and a single hovered cell is kept, with its hover effect and
 * coordinate text updated; OvenHoverUIController reads that hovered cell. A left-click moves the
 * destination marker to the cell and asks AgentMovement for a path there, unless the agent is
 * Working.
 */
using UnityEngine;
using TMPro;

public class CellSelector : MonoBehaviour
{
    [SerializeField] private TMP_Text coordinateText;

    private OvenCell currentHoveredCell;
    private OvenCell currentDestinationCell;
    private AgentMovement agentMovement;
    private BakeryCookingMenu cookingMenu;
    public OvenCell CurrentHoveredCell => currentHoveredCell;

    void Start()
    {
        // Reference the agent movement component
        agentMovement = FindFirstObjectByType<AgentMovement>();
        cookingMenu = FindAnyObjectByType<BakeryCookingMenu>();
        if (agentMovement == null)
        {
            Debug.LogWarning("AgentMovement component not found in scene.");
        }

        if (cookingMenu == null)
        {
            Debug.LogWarning("BakeryCookingMenu not found in scene.");
        }
    }

    void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            // Searching parents lets a hit on a child collider of a cell still resolve to that
            // cell; a hit on anything without an OvenCell above it clears the hover instead.
            OvenCell cell = hit.collider.GetComponentInParent<OvenCell>();
            if (cell != null)
            {
                // Update coordinate display
                if (coordinateText != null)
                    coordinateText.text = $"Cell: ({cell.gridX}, {cell.gridY})";
                
                // Hover and Unhover run only when the hovered cell changes, not every frame the
                // mouse stays on it.
                if (currentHoveredCell != cell)
                {
                    // Dehover previous cell if needed.
                    if (currentHoveredCell != null)
                    {
                        currentHoveredCell.Unhover();
                    }
                    currentHoveredCell = cell;
                    currentHoveredCell.Hover();

                }

                // On left-click, initiate movement:
                if (Input.GetMouseButtonDown(0))
                {
                    // Without this check the marker would move even though SetTarget refuses new
                    // targets while the agent is Working.
                    if (agentMovement != null && agentMovement.CurrentState != AgentMovement.AgentState.Working)
                    {
                        // Hide previous destination marker if one exists
                        if (currentDestinationCell != null)
                        {
                            currentDestinationCell.HideDestinationMarker();
                        }
                        currentDestinationCell = cell;
                        currentDestinationCell.ShowDestinationMarker();

                        // Only the target's grid coordinates are passed; AgentMovement works out
                        // the start cell from its own position.
                        agentMovement.SetTarget(new Vector2Int(cell.gridX, cell.gridY), cell);
                    }
                }
            }
            else
            {
                ClearHover();
            }
        }
        else
        {
            ClearHover();
        }

    }

    /// <summary>
    /// Clears the hover state if any and resets coordinate text.
    /// </summary>
    private void ClearHover()
    {
        // Runs when the ray hits nothing or hits a collider with no OvenCell, so the text is
        // blanked in both cases.
        if (currentHoveredCell != null)
        {
            currentHoveredCell.Unhover();
            currentHoveredCell = null;
        }
        // Clear the coordinate text as well.
        if (coordinateText != null)
            coordinateText.text = "";
    }
}
