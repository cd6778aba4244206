/*
 * Keeps the grid of level tiles and the state of each tile: its resources, buildings, upgrade
 * level and rising height. TileMatrix stores tiles in a dictionary keyed by Index.Identifier.
 * Initialize must run first, since registering a tile uses Level. Each registered tile gets a
 * monolith and 30 resources. New tiles are placed at the first free spot found around the player's
 * tile, and their transforms rise toward TargetY each Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile
{
    public Index Index;
    public float TargetY;
    public int Upgrade;
    public Transform Element;
    public List<GameObject> Nodes = new List<GameObject>();
    public List<GameObject> Buildings = new List<GameObject>();

    public Tile(Index index, Transform element, float targetY)
    {
        Index = index;
        Element = element;
        TargetY = targetY;
    }

    public void Update()
    {
        // Tiles only move up, at 1 unit per second, and the step is clamped so they stop exactly
        // at TargetY. The check uses world height while the move uses local height.
        if (TargetY > Element.position.y)
        {
            float offset = System.Math.Min(1f * Time.deltaTime, TargetY - Element.position.y);

            if (offset > 0f)
            {
                Element.localPosition = new Vector3(Element.localPosition.x, Element.localPosition.y + offset, Element.localPosition.z);
            }
        }
    }

    public void Remove(GameObject node)
    {
        // Removes only the last matching entry.
        for (int i = Nodes.Count - 1; i >= 0; i--)
        {
            if (Nodes[i] == node)
            {
                Nodes.RemoveAt(i);
                return;
            }
        }
    }

    public void Build(int buildingID, GameObject building)
    {
        // buildingID is not used; only the object is recorded.
        Buildings.Add(building);
    }
}

public class TileMatrix
{
    public Level Level;
    public Dictionary<string, Tile> Tiles;

    private List<Index> Neighbors;

    public TileMatrix()
    {
        Tiles = new Dictionary<string, Tile>();
        // The eight directions, straight and diagonal, that the free-tile search walks along.
        Neighbors = new List<Index>
        {
            new Index(1, 0),
            new Index(-1, 0),
            new Index(0, 1),
            new Index(0, -1),
            new Index(1, -1),
            new Index(1, 1),
            new Index(-1, -1),
            new Index(-1, 1)
        };
    }

    public void Initialize(Level level, Transform startTile)
    {
        Level = level;
        var tile = new Tile(
            new Index(0, 0),
            startTile,
            startTile.position.y
        );
        Register(tile);
    }

    public void Update()
    {
        foreach (var tile in Tiles.Values)
        {
            tile.Update();
        }
    }

    public void AddRandomTile()
    {
        var index = GetRandomFreeTileIndex();
        var tile = new Tile(
            index,
            Level.InstantiateTile(index, Global.Rng.NextDouble() <= 0.1 ? 1 : 0).transform,
            Random.Range(0, 20)
        );
        Register(tile);
    }

    private void Register(Tile tile)
    {
        // Dictionary.Add throws if a tile with the same identifier is already registered.
        Tiles.Add(tile.Index.Identifier, tile);

        Object.Instantiate(
            Level.MonolithTemplate,
            Global.GetRandomPositionOnTile(tile, 8.5f),
            Quaternion.Euler(0f, Random.Range(0, 360), 0f),
            tile.Element
        );
        Level.ResourceSpawner.GetComponent<ResourceSpawner>().SpawnOnTile(tile, 30);
    }

    public Tile Get(string identifier)
    {
        if (Tiles.TryGetValue(identifier, out var tile))
        {
            return tile;
        }

        return null;
    }

    public Tile Get(int indexX, int indexY)
    {
        // Finds a tile only if Index.Identifier uses the same "X-Y" form.
        if (Tiles.TryGetValue(string.Format("{0}-{1}", indexX, indexY), out var tile))
        {
            return tile;
        }

        return null;
    }

    public Index GetRandomFreeTileIndex()
    {
        int distance = 1;

        // Checks only the eight rays at each distance, in a new random order each round. At
        // distance 2 around (0,0), for example, it tests (2,0), (2,2) and so on, but not (2,1). It
        // loops until a free index is found.
        while (true)
        {
            Neighbors = (List<Index>)Global.Shuffle(Neighbors);

            foreach (var neighbor in Neighbors)
            {
                var index = GetPlayerPositionIndex();
                index.X += distance * neighbor.X;
                index.Y += distance * neighbor.Y;

                if (!Tiles.ContainsKey(index.Identifier))
                {
                    return index;
                }
            }

            distance++;
        }
    }

    public void Remove(GameObject node)
    {
        // The tile is found from the node's current position, so the node must still be over the
        // tile that lists it.
        var index = Global.PositionToIndex(node.transform.position);
        var tile = Get(index.Identifier);
        tile.Remove(node);
    }

    public Index GetPlayerPositionIndex()
    {
        return Global.PositionToIndex(Level.Player.transform.position);
    }
}
