/*
 * Spawns resource objects on level tiles using a weighted lottery per biome. SpawnData keeps
 * parallel lists of resource ID, base tickets and tickets per upgrade. Generate draws one ID, with
 * weights that shift as a tile is upgraded. ResourceSpawner fills two biome tables in Start, then
 * every Interval seconds adds one resource to each tile. SpawnOnTile caps each tile at 50 nodes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnData
{
    public List<int> ResourceIDs = new List<int>();
    public List<int> Tickets = new List<int>();
    public List<int> TicketsPerUpgrade = new List<int>();

    public void Add(int resourceID, int tickets, int ticketsPerUpgrade)
    {
        ResourceIDs.Add(resourceID);
        Tickets.Add(tickets);
        TicketsPerUpgrade.Add(ticketsPerUpgrade);
    }

    /// <summary>
    /// Each entry's weight is its tickets plus its tickets per upgrade times upgradeLevel. A random
    /// fraction is compared against the running share of the total. In biome 0 at level 0 the total
    /// is 121100, and resource 5 has no chance until the tile is upgraded.
    /// </summary>
    public int Generate(int upgradeLevel)
    {
        float ticketSum = 0f;
        for (int i = 0; i < Tickets.Count; i++)
        {
            ticketSum += Tickets[i] + TicketsPerUpgrade[i] * upgradeLevel;
        }

        float r = (float) Global.Rng.NextDouble();
        float currentSum = 0f;

        for (int i = 0; i < Tickets.Count; i++)
        {
            currentSum += (Tickets[i] + TicketsPerUpgrade[i] * upgradeLevel) / ticketSum;
            if (r <= currentSum)
            {
                return ResourceIDs[i];
            }
        }

        // Reached only if float rounding leaves the final running share just below r.
        return ResourceIDs[0];
    }
}

public class ResourceSpawner : MonoBehaviour
{
    /// <summary>
    /// Indexed by the Biome component's BiomeID, so only biome IDs 0 and 1 are valid.
    /// </summary>
    [HideInInspector]
    public SpawnData[] BiomeData = new SpawnData[2];
    public GameObject Level;
    public GameObject PlayerCapsule;
    public List<GameObject> ResourcePrefabs;
    public List<float> ResourceOffsets;
    public int Interval;
    private float counter;

    void Start()
    {
        for (int i = 0; i < BiomeData.Length; i++)
        {
            BiomeData[i] = new SpawnData();
        }

        BiomeData[0].Add(1, 40000, 1000);
        BiomeData[0].Add(2, 40000, 0);
        BiomeData[0].Add(0, 10000, 100);
        BiomeData[0].Add(3, 1000, 150);
        BiomeData[0].Add(4, 100, 200);
        BiomeData[0].Add(5, 0, 250);
        BiomeData[0].Add(6, 10000, 0);
        BiomeData[0].Add(7, 20000, 1000);

        BiomeData[1].Add(1, 200, 100);
        BiomeData[1].Add(2, 200, 0);
        BiomeData[1].Add(0, 10000, 100);
        BiomeData[1].Add(3, 1000, 150);
        BiomeData[1].Add(4, 100, 200);
        BiomeData[1].Add(5, 0, 250);
        BiomeData[1].Add(6, 100000, 0);
        BiomeData[1].Add(7, 200, 50);
    }

    void Update()
    {
        counter += Time.deltaTime;
        // A loop rather than an if, so a long frame spawns once for each whole interval that
        // elapsed.
        while (counter >= Interval)
        {
            counter -= Interval;
            Spawn();
        }
    }

    private void Spawn()
    {
        // Each child of Level is mapped back to its tile through its world position.
        foreach (Transform existingTile in Level.transform)
        {
            var index = Global.PositionToIndex(existingTile.position);
            var tile = Level.GetComponent<Level>().Matrix.Get(index.Identifier);
            SpawnOnTile(tile, 1);
        }
    }

    public void SpawnOnTile(Tile tile, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Checked before each spawn, so a request for 30 on a tile that already has 40 nodes
            // adds only 10.
            if (tile.Nodes.Count >= 50)
            {
                return;
            }

            int biomeID = tile.Element.GetComponent<Biome>().BiomeID;
            int resourceID = BiomeData[biomeID].Generate(tile.Upgrade);

            // ResourcePrefabs and ResourceOffsets are indexed by resource ID, so both need entries
            // for IDs 0 to 7.
            var resource = Instantiate(
                ResourcePrefabs[resourceID],
                Global.GetRandomPositionOnTile(tile, ResourceOffsets[resourceID]),
                Quaternion.Euler(0f, Random.Range(0, 360), 0f),
                tile.Element
            );

            tile.Nodes.Add(resource);
        }
    }
}
