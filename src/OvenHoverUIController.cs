/*
 * Each frame, shows the timer and status of the cell CellSelector reports as hovered. Both text
 * fields are blanked when nothing is hovered.
 */
using UnityEngine;
using TMPro;

public class OvenHoverUIController : MonoBehaviour
{
    [SerializeField] private TMP_Text countdownTimerText;
    [SerializeField] private TMP_Text resultStatusText;

    private CellSelector cellSelector;

    void Start()
    {
        cellSelector = FindFirstObjectByType<CellSelector>();
        if (cellSelector == null)
        {
            Debug.LogWarning("CellSelector not found in scene.");
        }
    }

    void Update()
    {
        if (cellSelector == null || cellSelector.CurrentHoveredCell == null)
        {
            countdownTimerText.text = "";
            resultStatusText.text = "";
            return;
        }

        OvenCell cell = cellSelector.CurrentHoveredCell;
        // Update countdown timer based on the oven's current timer:
        float currentTimer = cell.GetCurrentTimer();
        // GetCurrentTimer returns 0 for states with no timer, such as Idle, OnFire and Broken, so
        // no countdown shows for them; a bake timer of 3.46 shows "3.5s".
        if (currentTimer > 0f)
        {
            countdownTimerText.text = currentTimer.ToString("F1") + "s";
        }
        else
        {
            countdownTimerText.text = "";
        }

        // Update result status based on oven state.
        resultStatusText.text = cell.GetResultStatus();
    }
}
