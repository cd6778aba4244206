/*
 * Drives the game through the example's Scene: each test builds it, advances quarter-second frames
 * with Scene.Run and reads back inventory counts, clones found by name, sound flags, UI texts and
 * RenderSettings. Tests that read the tile matrix or the quest run at least one frame first, since
 * the first frame starts every behaviour, creates the matrix and sets the first quest. Timings
 * count frames, so Run(2f) is eight of them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class: the scene is static, as in Unity, so the tests run one at a time, each on a fresh scene from the example.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this initializer builds a new scene every time.
    /// </summary>
    private readonly Scene scene = Scene.Build();

    /// <summary>
    /// The start tile sits at index (0, 0). The matrix exists only after the first frame has run.
    /// </summary>
    private Tile StartTile => scene.Level.Matrix.Get(0, 0);

    [Fact]
    public void KilnBurnsItem0IntoCharcoal()
    {
        scene.Inventory.CurrentItemID = 0;
        scene.Kiln.TryAdd();
        Assert.Equal(4, scene.Inventory.ItemCounts[0]);
        Assert.True(GameObject.Find("Audio Put").GetComponent<AudioSource>().isPlaying);

        // The kiln's 2-second interval fits in these eight frames. Item 0 has already dropped from
        // 5 to 4.
        scene.Run(2f);
        var charcoal = GameObject.Find("Item 1(Clone)");
        Assert.Equal(3f, charcoal.transform.position.y - scene.Kiln.transform.position.y, 3);
        var velocity = charcoal.GetComponent<Rigidbody>().velocity;
        // The x and z parts are squared and summed, so the check holds whatever the horizontal
        // direction: a speed of about 3.54.
        Assert.Equal(12.5f, velocity.x * velocity.x + velocity.z * velocity.z, 3);
        Assert.Same(scene.Kiln.GetComponent<Hit>().AudioSource.clip, GameObject.Find("One shot audio").GetComponent<AudioSource>().clip);
        Assert.Empty(scene.Kiln.ItemStack);

        // A lifetime of 1 counts down by 0.25 a frame. After two frames 0.5 remains, and the item
        // goes at the end of the fourth frame. The kiln's charcoal stays, having no lifetime.
        scene.Level.SpawnItem(0, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1f);
        scene.Run(0.5f);
        Assert.NotNull(GameObject.Find("Item 0(Clone)"));
        scene.Run(1f);
        Assert.Null(GameObject.Find("Item 0(Clone)"));
        Assert.NotNull(GameObject.Find("Item 1(Clone)"));
    }

    [Fact]
    public void FurnaceMakesAnIngotFromCharcoalAndOre()
    {
        scene.Inventory.CurrentItemID = 1;
        scene.Furnace.TryAdd();
        scene.Inventory.CurrentItemID = 3;
        scene.Furnace.TryAdd();

        scene.Run(3f);
        Assert.NotNull(GameObject.Find("Item 4(Clone)"));
        Assert.Empty(scene.Furnace.ItemStack);
    }

    [Fact]
    public void QuestBoardSetsAQuestAndPaysForItsDelivery()
    {
        scene.Run(0.25f);
        var board = scene.Board;
        Assert.Equal(10, board.InputItemCount);
        Assert.True(scene.Inventory.ItemUnlocks[board.InputItemID]);
        Assert.Equal((int) Math.Floor(Global.ItemValue[board.InputItemID] * 10 * 1f), board.Reward);
        // The reward uses the difficulty of 1 in force when the quest was set. Only afterwards
        // does the difficulty become 1.1.
        Assert.Equal(1.1f, board.Difficulty, 5);
        // After one frame 19.75 seconds remain, shown as 19: the seconds are cut, not rounded.
        Assert.Equal("00:19", Scene.Text(board, "Quest Timer Text"));
        Assert.Equal("10", Scene.Text(board, "Quest Input Text"));
        Assert.Equal(board.Reward.ToString(), Scene.Text(board, "Quest Output Text"));
        Assert.Same(scene.Level.ItemTextures[board.InputItemID], board.transform.Find("Quest Input Resource").GetComponent<Image>().sprite);

        int item = board.InputItemID, reward = board.Reward;
        scene.Inventory.ItemCounts[item] = 12;
        board.Deliver();
        Assert.Equal(2, scene.Inventory.ItemCounts[item]);
        Assert.Equal(reward, scene.Level.Money);
        Assert.True(board.AudioSuccess.isPlaying && board.AudioNewQuest.isPlaying && !board.AudioFail.isPlaying);

        var unlocked = Enumerable.Range(0, 12).Where(i => scene.Inventory.ItemUnlocks[i]);
        // With four unlocked items, 200 draws miss one only by rare chance.
        Assert.Equal(unlocked, Enumerable.Range(0, 200).Select(_ => { board.Shuffle(false); return board.InputItemID; }).Distinct().Order());
    }

    [Fact]
    public void TilesGrowNodesFromTheirBiomeTable()
    {
        scene.Run(0.25f);
        Assert.Equal(30, StartTile.Nodes.Count);
        Assert.All(StartTile.Nodes, node =>
        {
            Assert.Same(StartTile.Element, node.transform.parent);
            // A name such as "Resource 3(Clone)" splits on space and '(' into "Resource", "3" and
            // "Clone)", giving type 3.
            int type = int.Parse(node.name.Split(' ', '(')[1]);
            Assert.Equal(scene.Level.ResourceSpawner.GetComponent<ResourceSpawner>().ResourceOffsets[type], node.transform.localPosition.y);
        });

        scene.Run(2f);
        Assert.Equal(31, StartTile.Nodes.Count);
    }

    [Fact]
    public void AddRandomTileRaisesANewTileBesideThePlayer()
    {
        scene.Run(0.25f);
        Assert.NotNull(StartTile.Element.Find("Monolith(Clone)"));
        scene.Level.Matrix.AddRandomTile();
        var tile = scene.Level.Matrix.Tiles.Values.Last();
        Assert.Same(tile, scene.Level.Matrix.Get(tile.Index.Identifier));
        Assert.Same(tile, scene.Level.Matrix.Get(tile.Index.X, tile.Index.Y));
        Assert.True(Math.Abs(tile.Index.X) <= 1 && Math.Abs(tile.Index.Y) <= 1);
        Assert.True(tile.Element.position.y < 0f);
        Assert.Equal(30, tile.Nodes.Count);
        var monolith = tile.Element.Find("Monolith(Clone)");
        float monolithHeight = monolith.position.y - tile.Element.position.y;

        scene.Run(1f);
        // The tile starts at -10 and shows -9 after one second. The monolith, a child, must keep
        // its height above the tile while the tile rises.
        Assert.Equal(-9f, tile.Element.position.y, 3);
        scene.Run(30f);
        Assert.Equal(tile.TargetY, tile.Element.position.y);
        Assert.Equal(monolithHeight, monolith.position.y - tile.Element.position.y, 3);

        // The copy is needed because Remove takes nodes out of the list being walked.
        foreach (var node in tile.Nodes.ToList())
        {
            scene.Level.Matrix.Remove(node);
        }

        Assert.Empty(tile.Nodes);
        tile.Build(0, scene.Kiln.gameObject);
        Assert.Contains(scene.Kiln.gameObject, tile.Buildings);
    }

    [Fact]
    public void CameraBelowTheWaterTurnsTheFogOn()
    {
        scene.Camera.transform.position = new Vector3(0f, -1f, 0f);
        scene.Run(0.25f);
        Assert.Equal(scene.Camera.ColorFog, RenderSettings.fogColor);
        Assert.Equal(0.1f, RenderSettings.fogDensity);

        scene.Camera.transform.position = new Vector3(0f, 1f, 0f);
        scene.Run(0.25f);
        Assert.Equal(scene.Camera.ColorNormal, RenderSettings.fogColor);
        Assert.Equal(0f, RenderSettings.fogDensity);
    }

    [Fact]
    public void TryAddRefusesItemsTheBuildingDoesNotTakeOrThatAreNotInStock()
    {
        scene.Inventory.CurrentItemID = 3;
        scene.Kiln.TryAdd();
        scene.Inventory.CurrentItemID = 0;
        scene.Furnace.TryAdd();
        scene.Inventory.ItemCounts[0] = 0;
        scene.Kiln.TryAdd();

        Assert.Empty(scene.Kiln.ItemStack);
        Assert.Empty(scene.Furnace.ItemStack);
        Assert.Equal(4, scene.Inventory.ItemCounts[3]);
        Assert.Equal(0, scene.Inventory.ItemCounts[0]);
        Assert.False(GameObject.Find("Audio Put").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void FurnaceTurnsEachOreIntoItsIngotOnlyWithCharcoal()
    {
        scene.Furnace.ItemStack.AddRange(new[] { 5, 7, 9 });
        // Ores without charcoal make nothing, so no one-shot sound appears and all three stay
        // stacked.
        scene.Run(3f);
        Assert.Null(GameObject.Find("One shot audio"));
        Assert.Equal(3, scene.Furnace.ItemStack.Count);

        scene.Furnace.ItemStack.AddRange(new[] { 1, 1, 1 });
        // Nine seconds are three furnace intervals of 3, one per ore. Each ingot is one ID above
        // its ore.
        scene.Run(9f);
        Assert.All(new[] { 6, 8, 10 }, ingot => Assert.NotNull(GameObject.Find($"Item {ingot}(Clone)")));
        Assert.Empty(scene.Furnace.ItemStack);
    }

    [Fact]
    public void DeliverWithoutEnoughItemsOnlyPlaysTheFailSound()
    {
        scene.Run(0.25f);
        var board = scene.Board;
        scene.Inventory.ItemCounts[board.InputItemID] = board.InputItemCount - 1;
        var counts = scene.Inventory.ItemCounts.ToArray();
        board.Deliver();
        Assert.Equal(counts, scene.Inventory.ItemCounts);
        Assert.Equal(0, scene.Level.Money);
        Assert.True(board.AudioFail.isPlaying && !board.AudioSuccess.isPlaying && !board.AudioNewQuest.isPlaying);
    }

    [Fact]
    public void QuestWhoseTimeRunsOutIsReplaced()
    {
        scene.Run(0.25f);
        Assert.False(scene.Board.AudioNewQuest.isPlaying);
        // Eighty frames reach 20.25 seconds, past the 20-second TimeInterval. A TimeLeft above 19
        // shows the timer was reset.
        scene.Run(20f);
        Assert.True(scene.Board.AudioNewQuest.isPlaying);
        Assert.True(scene.Board.TimeLeft > 19f);
        Assert.Equal(1.1f * 1.111f, scene.Board.Difficulty, 4);
    }

    [Fact]
    public void TileNeverHoldsMoreThan50Nodes()
    {
        scene.Run(60f);
        // One node every 2 seconds would give 30 + 30 = 60 here, so 50 shows the cap.
        Assert.Equal(50, StartTile.Nodes.Count);
    }

    [Fact]
    public void GenerateDrawsOnlyTypesWithTicketsAtThatUpgradeLevel()
    {
        scene.Run(0.25f);
        var biome = scene.Level.ResourceSpawner.GetComponent<ResourceSpawner>().BiomeData[0];
        // Type 5 never comes up at upgrade level 0, but does within 2000 draws at level 100.
        Assert.DoesNotContain(5, Enumerable.Range(0, 2000).Select(_ => biome.Generate(0)));
        Assert.Contains(5, Enumerable.Range(0, 2000).Select(_ => biome.Generate(100)));
    }

    [Fact]
    public void AddRandomTileFillsTheFreeTilesAroundThePlayerFirstMostlyOfBiome0()
    {
        scene.Run(0.25f);
        for (int i = 0; i < 100; i++)
        {
            scene.Level.Matrix.AddRandomTile();
        }

        var indices = scene.Level.Matrix.Tiles.Values.Select(tile => tile.Index).ToList();
        // The start tile and its eight neighbours fill the 3×3 block first. Only the ninth added
        // tile, indices[9], reaches a distance of 2.
        Assert.Equal(9, indices.Count(index => Math.Abs(index.X) <= 1 && Math.Abs(index.Y) <= 1));
        Assert.Equal(2, Math.Max(Math.Abs(indices[9].X), Math.Abs(indices[9].Y)));
        int biome1 = scene.Level.Matrix.Tiles.Values.Count(tile => tile.Element.GetComponent<Biome>().BiomeID == 1);
        // Of the 101 tiles, biome 1 is expected to be rare but present.
        Assert.InRange(biome1, 1, 30);
    }

    [Fact]
    public void ClockShowsMinutesThenHoursFromTheFirstHourOn()
    {
        // 3599.75 seconds still shows minutes and seconds. One more frame reaches 3600, and hours
        // appear.
        scene.Run(3599.75f);
        Assert.Equal("59:59", Scene.Text(scene.Clock, "Timer Text"));
        scene.Run(0.25f);
        Assert.Equal("01:00:00", Scene.Text(scene.Clock, "Timer Text"));
    }
}
