/*
 * Lets the agent act on the oven it stands on. A right-click is projected onto the ground plane,
 * and only if that cell is the agent's own cell is it handed to OvenButtonAction and the UI for
 * its state opened. An idle oven sets the agent to Working and opens the cooking menu, and closing
 * the menu returns the agent to Idle. Ready or Smoking shows the retrieve panel; OnFire shows the
 * extinguish panel.
 */
using UnityEngine;

public class AgentCookingController : MonoBehaviour
{
    private AgentMovement agentMovement;
    private BakeryCookingMenu cookingMenu;
    private OvenButtonAction ovenButtonAction;

    [SerializeField] private GameObject retrieveUIPanel;
    [SerializeField] private GameObject extinguishUIPanel;

    private void Start()
    {
        agentMovement = GetComponent<AgentMovement>();
        cookingMenu = FindAnyObjectByType<BakeryCookingMenu>();
        ovenButtonAction = FindAnyObjectByType<OvenButtonAction>();
        if (cookingMenu == null)
        {
            Debug.LogWarning("BakeryCookingMenu not found in scene.");
        }
    }

    private void Update()
    {
        // Handle right-click interactions
        if (Input.GetMouseButtonDown(1))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // t is the distance along the ray at which its height reaches y = 0: origin y 10 with
            // direction y -0.5 gives t 20.
            float t = -ray.origin.y / ray.direction.y;
            Vector3 pointOnPlane = ray.GetPoint(t);
            OvenCell cell = BakeryGridManager.Instance.GetCellAtWorldPosition(pointOnPlane);
            OvenCell agentCell = BakeryGridManager.Instance.GetCellAtWorldPosition(agentMovement.transform.position);
            // Clicks on any other cell do nothing, so the agent must first walk onto the oven.
            if (cell != null && agentCell != null && cell == agentCell)
            {
                OvenState state = cell.State;

                // Both panels close first so one left open by an earlier click is not kept; a
                // Baking or Broken oven ends with neither shown.
                if (retrieveUIPanel) retrieveUIPanel.SetActive(false);
                if (extinguishUIPanel) extinguishUIPanel.SetActive(false);
                // The panels' Retrieve and Extinguish buttons act on the cell handed over here.
                if (ovenButtonAction) ovenButtonAction.SetCurrentCell(cell);

                // When agent interacts with an idle oven:
                if (state == OvenState.Idle)
                {
                    // Working is set before the menu opens: it stops AgentMovement, drops its path
                    // and marker, and makes CellSelector ignore left-click moves.
                    agentMovement.SetAgentState(AgentMovement.AgentState.Working);
                    cookingMenu.ShowMenu(cell);
                }
                // When oven is Ready or Smoking, simply allow retrieval.
                else if (state == OvenState.Ready || state == OvenState.Smoking)
                {
                    if (retrieveUIPanel != null)
                    {
                        retrieveUIPanel.SetActive(true);
                    }
                }
                else if (state == OvenState.OnFire)
                {
                    if (extinguishUIPanel != null)
                    {
                        extinguishUIPanel.SetActive(true);
                    }
                }
            }
        }
    }
}
