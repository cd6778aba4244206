/*
 * Runs a timed production building that takes items from the player's inventory and periodically
 * turns them into other items. TryAdd moves one unit of the inventory's selected item into
 * ItemStack, but only if IsItemAllowed accepts it for this BuildingID. Update counts Counter down
 * and calls Produce once per Interval. Produce picks the recipe by BuildingID, consumes entries
 * from ItemStack, and spawns the output through Drop and the Level component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Production : MonoBehaviour
{
    [HideInInspector]
    public List<int> ItemStack = new List<int>();
    public int BuildingID;
    public float Interval;
    [HideInInspector]
    public GameObject Level;
    [HideInInspector]
    public GameObject Inventory;

    [HideInInspector]
    public float Counter;

    void Start()
    {
        Counter = Interval;
    }

    void Update()
    {
        Counter -= Time.deltaTime;

        // Produce runs on every expiry even with an empty stack; the recipe methods then return
        // false and nothing plays.
        if (Counter <= 0f)
        {
            Counter = Interval;
            Produce();
        }
    }

    public void TryAdd()
    {
        var inventory = Inventory.GetComponent<Inventory>();
        int currentItemID = inventory.CurrentItemID;

        if (!IsItemAllowed(currentItemID))
        {
            return;
        }

        if (inventory.ItemCounts[currentItemID] > 0)
        {
            inventory.ItemCounts[currentItemID]--;

            // Restarting the countdown when the first item arrives makes a building that was idle
            // wait a full Interval before it produces.
            if (ItemStack.Count == 0)
            {
                Counter = Interval;
            }

            ItemStack.Add(currentItemID);

            GameObject.Find("Audio Put").GetComponent<AudioSource>().Play();
        }
    }

    public bool IsItemAllowed(int itemID)
    {
        // Building 0 accepts only item 0, building 1 accepts items 1, 3, 5, 7 and 9, and any other
        // BuildingID accepts nothing.
        switch (BuildingID)
        {
            case 0:
                return itemID == 0;
            case 1:
                return itemID == 1 || itemID == 3 || itemID == 5 || itemID == 7 || itemID == 9;
        }

        return false;
    }

    public void Drop(int itemID, int count)
    {
        // One random yaw is chosen per call, so every item in a multi-item drop is launched the
        // same way: diagonally up at 45 degrees with speed 5, from 3 units above the building.
        Vector3 direction = new Vector3(1f, 1f, 0f).normalized;
        direction = Quaternion.Euler(0f, Random.Range(0, 360), 0f) * direction;

        for (int i = 0; i < count; i++)
        {
            Level.GetComponent<Level>().SpawnItem(
                itemID,
                transform.position + new Vector3(0f, 3f, 0f),
                direction * 5f,
                -1f
            );
        }
    }

    public void Produce()
    {
        bool success = false;

        switch (BuildingID)
        {
            case 0:
                success = ProduceCharcoalKiln();
                break;
            case 1:
                success = ProduceFurnace();
                break;
        }

        if (success)
        {
            AudioSource.PlayClipAtPoint(
                GetComponent<Hit>().AudioSource.clip,
                transform.position
            );
        }
    }

    /// <summary>
    /// Takes the oldest stacked item, whatever it is, and drops one item 1.
    /// </summary>
    private bool ProduceCharcoalKiln()
    {
        if (ItemStack.Count == 0)
        {
            return false;
        }

        ItemStack.RemoveAt(0);
        Drop(1, 1);
        return true;
    }

    private bool ProduceFurnace()
    {
        int coalIndex = -1;
        int oreIndex = -1;

        // Scans from the front for the earliest item 1 and the earliest of 3, 5, 7 or 9, and stops
        // once both are found.
        for (int i = 0; i < ItemStack.Count; i++)
        {
            if (coalIndex != -1 && oreIndex != -1)
            {
                break;
            }

            if (coalIndex == -1 && ItemStack[i] == 1)
            {
                coalIndex = i;
            }

            if (oreIndex == -1)
            {
                if (ItemStack[i] == 3 || ItemStack[i] == 5 || ItemStack[i] == 7 || ItemStack[i] == 9)
                {
                    oreIndex = i;
                }
            }
        }

        if (coalIndex != -1 && oreIndex != -1)
        {
            int oreItem = ItemStack[oreIndex];
            DestroyIndices(new List<int> { coalIndex, oreIndex });

            // The result is the ore ID plus one; for example, ore 7 yields 8.
            int resultItem = 4;
            switch (oreItem)
            {
                case 3: resultItem = 4; break;
                case 5: resultItem = 6; break;
                case 7: resultItem = 8; break;
                case 9: resultItem = 10; break;
            }

            Drop(resultItem, 1);
            return true;
        }

        return false;
    }

    private void DestroyIndices(List<int> indices)
    {
        // Removing the higher index first keeps the lower index valid. For example, with [0, 2],
        // entry 2 goes first, then entry 0.
        indices.Sort();

        for (int i = indices.Count - 1; i >= 0; i--)
        {
            ItemStack.RemoveAt(indices[i]);
        }
    }
}
