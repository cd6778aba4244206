using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    public GameObject Player;
    public GameObject ResourceSpawner;
    public GameObject MonolithTemplate;
    public Transform StartTile;
    public List<GameObject> TileTemplates;
    public List<GameObject> ItemTemplates;
    public List<Sprite> ItemTextures;
    public int Money;

    [HideInInspector]
    public TileMatrix Matrix;
    private bool started = false;

    void Start()
    {
        // Matrix is null until this first Start has run.
        Matrix = new TileMatrix();
    }

    void Update()
    {
        // The first tile waits for the first frame, when ResourceSpawner has filled its BiomeData.
        if (!started)
        {
            started = true;
            Matrix.Initialize(this, StartTile);
        }

        Matrix.Update();
    }

    // Below the water, so that Tile.Update raises it to its TargetY.
    public GameObject InstantiateTile(Index index, int biomeID)
    {
        return Instantiate(
            TileTemplates[biomeID],
            new Vector3(index.X * Global.TileSize, -10f, index.Y * Global.TileSize),
            Quaternion.identity,
            transform
        );
    }

    public void SpawnItem(int itemID, Vector3 position, Vector3 velocity, float lifetime)
    {
        // With no parent, dropped items stay at the scene root.
        var item = Instantiate(ItemTemplates[itemID], position, Quaternion.identity, null);
        item.GetComponent<Rigidbody>().velocity = velocity;

        // A negative lifetime, as the buildings' drops have, keeps the item.
        if (lifetime >= 0f)
        {
            // Lifetime is in seconds; 0 removes the item at the end of this frame.
            Destroy(item, lifetime);
        }
    }
}
