/*
 * Per-item stock and unlock flags, indexed by item ID, plus the item that TryAdd will take.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public int CurrentItemID;
    public int[] ItemCounts = new int[12];
    public bool[] ItemUnlocks = new bool[12];
}
