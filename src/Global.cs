using System;
using System.Collections.Generic;
using UnityEngine;

public static class Global
{
    public const float TileSize = 10f;

    public static System.Random Rng = new System.Random();

    // What is made is worth more than what it is made of: charcoal (1) from 0, ingots 4, 6, 8, 10 from charcoal and ores 3, 5, 7, 9.
    public static int[] ItemValue = { 1, 2, 1, 2, 5, 3, 7, 4, 9, 5, 11, 1 };

    // Tiles stand with their centre on the grid, TileSize apart.
    public static Index PositionToIndex(Vector3 position)
    {
        // Rounds to the nearest tile: x 14 gives Floor(1.9) = 1, and x -6 gives Floor(-0.1) = -1.
        return new Index(
            (int) MathF.Floor(position.x / TileSize + 0.5f),
            (int) MathF.Floor(position.z / TileSize + 0.5f)
        );
    }

    public static Vector3 GetRandomPositionOnTile(Tile tile, float offset)
    {
        // The position falls within 4.5 of the centre each way.
        float spread = TileSize * 0.9f;
        return tile.Element.position + new Vector3(
            ((float) Rng.NextDouble() - 0.5f) * spread,
            offset,
            ((float) Rng.NextDouble() - 0.5f) * spread
        );
    }

    public static IList<T> Shuffle<T>(IList<T> list)
    {
        // Fisher–Yates shuffle in place; the same list comes back.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Rng.Next(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }

        return list;
    }
}
