/*
 * Builds a new list of six fixed items on each call, each with a name, a cooking time in seconds
 * and a weight; the cooking menu makes one button per item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides a list of available BakeryItems.
/// </summary>
public static class BakeryItemDatabase
{
    public static List<BakeryItem> GetBakeryItems()
    {
        return new List<BakeryItem>
        {
            new BakeryItem("Bread", 10f, 4f),
            new BakeryItem("Cake", 14f, 6f),
            new BakeryItem("Croissant", 8f, 3f),
            new BakeryItem("Cookie", 4f, 1f),
            new BakeryItem("Doughnut", 6f, 2f),
            new BakeryItem("Bagel", 12f, 5f)
        };
    }
}
