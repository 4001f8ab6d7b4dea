using UnityEngine;

/// <summary>
/// Button handlers for the retrieve and extinguish panels; they act only on the cell passed to
/// SetCurrentCell.
/// </summary>
public class OvenButtonAction : MonoBehaviour
{
    private OvenCell currentCell;

    // Called by AgentCookingController with the oven the agent is using.
    public void SetCurrentCell(OvenCell cell)
    {
        currentCell = cell;
    }

    // Call this function from the Retrieve button OnClick event.
    public void OnRetrieveButtonPressed()
    {
        if (currentCell != null)
        {
            // Only allow retrieval if it's in Ready or Smoking state.
            if (currentCell.State == OvenState.Ready || currentCell.State == OvenState.Smoking)
            {
                currentCell.Interact();
            }
        }
    }

    // Call this function from the Extinguish button OnClick event.
    public void OnExtinguishButtonPressed()
    {
        // Interact on a burning oven breaks it, so this button ends the fire by breaking the oven.
        if (currentCell != null && currentCell.State == OvenState.OnFire)
        {
            currentCell.Interact();
        }
    }
}
