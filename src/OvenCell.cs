using UnityEngine;
using TMPro;

/// <summary>
/// Possible states for each oven cell
/// </summary>
public enum OvenState
{
    Idle,
    Baking,
    Ready,
    Smoking,
    OnFire,
    Paused,
    Storage,
    Broken
}

/// <summary>
/// One grid cell with a bake state machine: Idle, Baking, Ready, Smoking, OnFire, then Broken.
/// Obstacles stay out of the cycle.
/// </summary>
public class OvenCell : MonoBehaviour
{
    public OvenState State { get; private set; } = OvenState.Idle;
    public bool isWalkable { get; private set; } = true;

    [Header("Baking Timers")]
    [Tooltip("Time window (in seconds) for a perfect bake.")]
    [SerializeField] private float perfectBakeWindow = 4f; // Seconds after production completes for a perfect bake        
    [Tooltip("Time (in seconds) after which the oven catches fire if not attended.")]
    [SerializeField] private float overcookedWindow = 9f; // Time (in seconds) after which the oven catches fire if not attended.
    public float cookingSpeed = 1.0f; // Speed multiplier for cooking

    [Header("Visuals")]
    [SerializeField] private Renderer ovenRenderer;

    [Header("Materials for States")]
    [SerializeField] private Material idleMaterial;
    [SerializeField] private Material bakingMaterial;
    [SerializeField] private Material readyMaterial;
    [SerializeField] private Material smokingMaterial;
    [SerializeField] private Material onFireMaterial;
    [SerializeField] private Material pausedMaterial;
    [SerializeField] private Material brokenMaterial;
    [SerializeField] private Material obstacleMaterial;

    [Header("Cooking Info")]
    public BakeryItem currentBakeryItem = null;

    [Header("Hover & Destination")]
    [SerializeField] private GameObject hoverObject;
    [SerializeField] private GameObject destinationMarker;


    [HideInInspector]
    public int gridX;
    [HideInInspector]
    public int gridY;
    // Timers
    public float bakeTimer;     // counts down while in Baking
    /// <summary>
    /// Starts at 0 on Ready and keeps counting through Smoking, so both windows share one clock.
    /// </summary>
    public float outcomeTimer;  // counts up while in Ready and on through Smoking

    private float fireTimer = 0f;         // active only when OnFire
    private bool fireSpreadTriggered = false;

    /// <summary>Sets the grid coordinates for this oven cell.</summary>
    public void SetGridPosition(int x, int y)
    {
        gridX = x;
        gridY = y;
    }

    public void SetAsObstacle(bool obstacle)
    {
        isWalkable = !obstacle;

        if (obstacle && obstacleMaterial != null && ovenRenderer != null)
        {
            ovenRenderer.material = obstacleMaterial;
        }
    }

    /// <summary>Begin baking a specific bakery item in this oven.</summary>
    public void StartBaking(BakeryItem item)
    {
        // Only go to Baking if oven is Idle and walkable.
        if (State == OvenState.Idle && isWalkable)
        {
            State = OvenState.Baking;
            currentBakeryItem = item;
            // A multiplier above 1 shortens the bake: Cake at 14 s with speed 2 takes 7 s.
            bakeTimer = item.cookingTime / cookingSpeed; // Adjust cooking time by speed multiplier
            outcomeTimer = 0f;
            UpdateVisuals();
        }
    }

    /// <summary>
    /// Called repeatedly (e.g., every fixed interval) to update the oven's state and timers.
    /// </summary>
    public void UpdateOvenState(float deltaTime)
    {
        // If the cell is an obstacle or not walkable, skip the update.
        if (!isWalkable) return;

        switch (State)
        {
            case OvenState.Baking:
                bakeTimer -= deltaTime;
                // Leftover negative time is dropped; outcomeTimer restarts at 0.
                if (bakeTimer <= 0f)
                {
                    // Transition from Baking to Ready.
                    State = OvenState.Ready;
                    outcomeTimer = 0f;

                    UpdateVisuals();
                }
                break;

            case OvenState.Ready:
                outcomeTimer += deltaTime;
                // Transition to OnFire if the overcooked window has passed.
                if (outcomeTimer >= overcookedWindow)
                {
                    State = OvenState.OnFire;
                    // Initialize fire timer and reset spread trigger.
                    fireTimer = 0f;
                    fireSpreadTriggered = false;

                    UpdateVisuals();
                }
                else if (outcomeTimer >= perfectBakeWindow)
                {
                    if (State != OvenState.Smoking)
                    {
                        State = OvenState.Smoking;
                        UpdateVisuals();
                    }
                }
                break;

            case OvenState.Smoking:
                outcomeTimer += deltaTime;
                if (outcomeTimer >= overcookedWindow)
                {
                    State = OvenState.OnFire;
                    // Initialize fire timer and reset spread trigger.
                    fireTimer = 0f;
                    fireSpreadTriggered = false;
                    UpdateVisuals();
                }
                break;
            case OvenState.OnFire:
                fireTimer += deltaTime;
                // Trigger fire spread after 4 seconds.
                if (!fireSpreadTriggered && fireTimer >= 4f)
                {
                    fireSpreadTriggered = true;
                    BakeryGridManager.Instance.SpreadFire(new Vector2Int(gridX, gridY));
                }
                // When fire timer reaches 9s total, mark as Broken.
                if (fireTimer >= 9f)
                {
                    State = OvenState.Broken;
                    UpdateVisuals();
                }
                break;

            // Idle or Paused usually doesn’t need re-checking each frame.
        }
    }

    public void Interact() {
        // Allow interactions only on walkable cells.
        if (!isWalkable) return;

        // If the oven is Ready or Smoking, attempt to retrieve the item.
        if (State == OvenState.Ready || State == OvenState.Smoking)
        {
            // Successful retrieval – the oven resets to Idle.
            State = OvenState.Idle;
            bakeTimer = 0f;
            outcomeTimer = 0f;
            currentBakeryItem = null;
            UpdateVisuals();
        }
        // If the oven is on fire, attempt to extinguish the fire.
        else if (State == OvenState.OnFire)
        {
            // Failed rescue – the oven becomes Broken.
            State = OvenState.Broken;
            bakeTimer = 0f;
            outcomeTimer = 0f;
            currentBakeryItem = null;
            UpdateVisuals();
        }
    }

    /// <summary>
    /// Resets the oven manually (e.g., player wants to restart).
    /// </summary>
    public void ResetOven()
    {
        // Resets Broken and burning ovens to Idle too, but fireTimer and fireSpreadTriggered are
        // left as they were.
        if (!isWalkable) return;  // No reset needed if the cell is an obstacle.

        State = OvenState.Idle;
        bakeTimer = 0f;
        outcomeTimer = 0f;
        currentBakeryItem = null;

        UpdateVisuals();
    }

    /// <summary>
    /// Returns a status string based on the oven's current state.
    /// </summary>
    public string GetResultStatus()
    {
        switch (State)
        {
            case OvenState.Idle:
                return "Empty";
            case OvenState.Baking:
                return "Cooking";
            case OvenState.Ready:
                // If outcomeTimer is still within the perfect bake window:
                return (outcomeTimer < perfectBakeWindow) ? "Perfect Bake" : "Overcooked";
            case OvenState.Smoking:
                return "Overcooked";
            case OvenState.OnFire:
                return "Fire";
            case OvenState.Broken:
                return "Broken";
            default:
                return "Unknown";
        }
    }

    /// <summary>
    /// Returns current timer based on oven state.
    /// </summary>
    public float GetCurrentTimer()
    {
        if (State == OvenState.Baking)
            return Mathf.Max(bakeTimer, 0f);
        if (State == OvenState.Ready || State == OvenState.Smoking)
            return outcomeTimer;
        return 0f;
    }

    /// <summary>
    /// Ignites the oven cell.
    /// </summary>
    public void Ignite()
    {
        if (!isWalkable) return;  // Do not ignite an obstacle.

        // Restarting an oven already on fire would reset its break countdown, so burning ovens are
        // skipped.
        if (State != OvenState.OnFire && State != OvenState.Broken)
        {
            State = OvenState.OnFire;
            fireTimer = 0f;
            fireSpreadTriggered = false;
            UpdateVisuals();
        }
    }

    private void UpdateVisuals()
    {
        if (ovenRenderer == null) return;

        // If this cell is an obstacle, override any visuals to obstacle material.
        if (!isWalkable)
        {
            // Obstacles keep the obstacle material whatever their state.
            ovenRenderer.material = obstacleMaterial;
            return;
        }

        switch (State)
        {
            case OvenState.Idle:
                ovenRenderer.material = idleMaterial;
                break;
            case OvenState.Baking:
                ovenRenderer.material = bakingMaterial;
                break;
            case OvenState.Ready:
                ovenRenderer.material = readyMaterial;
                break;
            case OvenState.Smoking:
                ovenRenderer.material = smokingMaterial;
                break;
            case OvenState.OnFire:
                ovenRenderer.material = onFireMaterial;
                break;
            case OvenState.Paused:
                ovenRenderer.material = pausedMaterial;
                break;
            case OvenState.Broken:
                ovenRenderer.material = brokenMaterial;
                break;
            default:
                // For unhandled states (e.g. Storage), default to Idle.
                ovenRenderer.material = idleMaterial;
                break;
        }
    }

    /// <summary>
    /// Called when hovering over the cell.
    /// Activates the hover effect if assigned.
    /// </summary>
    public void Hover()
    {
        if (hoverObject != null)
            hoverObject.SetActive(true);
    }

    /// <summary>
    /// Called when no longer hovering the cell.
    /// Deactivates the hover effect if assigned.
    /// </summary>
    public void Unhover()
    {
        if (hoverObject != null)
            hoverObject.SetActive(false);
    }

    public void ShowDestinationMarker()
    {
        if (destinationMarker != null)
            destinationMarker.SetActive(true);
    }

    public void HideDestinationMarker()
    {
        if (destinationMarker != null)
            destinationMarker.SetActive(false);
    }
}
