using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Item picker shown for one oven; picking an item or clicking outside closes it and releases the
/// agent from Working.
/// </summary>
public class BakeryCookingMenu : MonoBehaviour
{
    [SerializeField] private GameObject menuPanel;
    [SerializeField] private Transform buttonContainer;
    [SerializeField] private GameObject bakeryItemButtonPrefab;

    private RectTransform menuPanelRect;
    private OvenCell targetCell;
    private AgentMovement agentMovement; // Reference to the movement component

    private void Start()
    {
        if (menuPanel != null){
            menuPanelRect = menuPanel.GetComponent<RectTransform>();
            menuPanel.SetActive(false);
        } 

        agentMovement = FindObjectOfType<AgentMovement>();
    }

    private void Update()
    {
        // Close menu when clicking outside the menu panel.
        if (menuPanel.activeSelf && Input.GetMouseButtonDown(0))
        {
            // A left click outside the panel closes the menu; clicks inside are left to the
            // buttons.
            if (menuPanelRect != null && !RectTransformUtility.RectangleContainsScreenPoint(menuPanelRect, Input.mousePosition))
            {
                HideMenu();
            }
        }
    }

    /// <summary>
    /// Called by other scripts to show the menu for a specific cell.
    /// </summary>
    public void ShowMenu(OvenCell cell)
    {
        targetCell = cell;
        if (menuPanel != null)
        {
            menuPanel.SetActive(true);
        }
        PopulateMenu();
    }

    private void PopulateMenu()
    {
        // Clear old buttons
        foreach (Transform child in buttonContainer)
        {
            // Destroy is deferred to the end of the frame, so old buttons still exist while the
            // new ones are added.
            Destroy(child.gameObject);
        }

        // Get the bakery items from BakeryItemDatabase.
        List<BakeryItem> bakeryItems = BakeryItemDatabase.GetBakeryItems();

        // Generate a button for each item.
        foreach (BakeryItem item in bakeryItems)
        {
            GameObject buttonObj = Instantiate(bakeryItemButtonPrefab, buttonContainer, false);

            // Configure the button label (TextMeshPro version)
            TMP_Text label = buttonObj.GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                label.text = item.itemName;
            }

            // Set up the button's onClick event.
            Button button = buttonObj.GetComponent<Button>();
            if (button != null)
            {
                // Each listener captures its own item, since foreach gives a fresh variable per
                // pass.
                button.onClick.AddListener(() => OnItemSelected(item));
            }
        }
    }

    /// <summary>
    /// Callback when the user selects a bakery item from the menu.
    /// </summary>
    public void OnItemSelected(BakeryItem item)
    {
        if (targetCell != null)
        {
            // StartBaking ignores ovens that are not Idle, so the choice can be dropped silently.
            targetCell.StartBaking(item);
        }
        HideMenu();
         // Revert the agent back to Idle state now that the bakery action is complete.
        if (agentMovement != null)
        {
            // HideMenu has already returned the agent to Idle, so this repeats that step.
            agentMovement.SetAgentState(AgentMovement.AgentState.Idle);
        }

    }

    public void HideMenu()
    {
        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        // Revert the agent back to Idle state now that the bakery action is complete.
        if (agentMovement != null && agentMovement.CurrentState == AgentMovement.AgentState.Working)
        {
            agentMovement.SetAgentState(AgentMovement.AgentState.Idle);
        }  
    }
}
