using UnityEngine;

/// <summary>
/// Represents a single bakery item that can be cooked in the oven.
/// </summary>
[System.Serializable]
public class BakeryItem
{
    public string itemName;
    /// <summary>
    /// cookingTime is in seconds and is scaled by the oven's cookingSpeed.
    /// </summary>
    public float cookingTime;
    public float weight;

    public BakeryItem(string name, float time, float weight)
    {
        itemName = name;
        cookingTime = time;
        this.weight = weight;
    }
}
