// The start: does Unity's part. Builds the scene that Unity would load, runs its frames and plays the player's part once for each feature.
using static System.Console;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Build first empties the static scene. Run(1f) is four quarter-second frames, and the first frame
// calls every Start before any Update. So Level makes its matrix in Start and fills the start tile
// in its first Update.
var scene = Scene.Build();
scene.Run(1f);
Show("The first frames: the first tile, the quest");

// CurrentItemID picks the slot that TryAdd takes from. The tests show the kiln taking only item 0
// and the furnace items 1 and 3, with each accepted add using one from stock. So item 0 goes from
// 5 to 3, and item 3 stays at 4 until the furnace takes one.
scene.Inventory.CurrentItemID = 0;
scene.Kiln.TryAdd();
scene.Kiln.TryAdd();
scene.Inventory.CurrentItemID = 3;
scene.Kiln.TryAdd();
scene.Furnace.TryAdd();
scene.Inventory.CurrentItemID = 1;
scene.Furnace.TryAdd();
Show("Two of item 0 into the kiln, item 3 refused by the kiln, items 3 and 1 into the furnace");
// Twelve frames. The tests show the furnace turning charcoal and ore 3 into ingot 4 within its 3
// seconds, and the kiln turning item 0 into charcoal, item 1, within its 2 seconds.
scene.Run(3f);
Show("3 seconds later");

// The tests show a failed Deliver leaving the counts and the money as they were and playing only
// the fail sound.
scene.Board.Deliver();
Show("Deliver without enough");
// Adds exactly the requested count, so Deliver passes its check. It then takes that count, pays
// Reward into Level.Money and plays the success and new-quest sounds.
scene.Inventory.ItemCounts[scene.Board.InputItemID] += scene.Board.InputItemCount;
scene.Board.Deliver();
Show("The quest's items gathered, then Deliver");

// The new tile lands within one grid step of the player's index, (0, 0) for a player at (0, 1, 0).
// It starts at y -10, and the tests show it at -9 after one second.
scene.Level.Matrix.AddRandomTile();
scene.Run(0.25f);
Show("A new tile");
// The 120 frames carry the tile to its TargetY and pass the quest's 20-second TimeInterval. The
// board then sets a new quest and plays its new-quest sound.
scene.Run(30f);
Show("30 seconds later: the tile has risen, the quest ran out and a new one came");

// The tests show the fog in ColorFog at density 0.1 with the camera at y -1, and in ColorNormal at
// density 0 at y 1.
scene.Camera.transform.position = new Vector3(0f, -1f, 0f);
scene.Run(0.25f);
Show("The camera below the water");
scene.Camera.transform.position = new Vector3(0f, 2f, 0f);
scene.Run(0.25f);
Show("The camera above the water");

void Show(string step)
{
    WriteLine($"== {step}");
    WriteLine("Inventory: " + string.Join(" ", scene.Inventory.ItemCounts.Select((count, id) => $"{id}:{count}")));
    // Only Play ever sets isPlaying, and nothing clears it, so a sound played once is listed in
    // every later step.
    WriteLine("Sounds played: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name)));
    // Only dropped items qualify. SpawnItem gives them no parent, while templates lack "(Clone)"
    // and tiles hang under the level. With no physics, their position and velocity stay as
    // spawned.
    foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.transform.parent == null && b.gameObject.name.EndsWith("(Clone)")))
    {
        WriteLine($"Dropped {body.gameObject.name} at {body.transform.position} moving {body.velocity}");
    }

    var board = scene.Board;
    // The sprite is null on a fresh Image, so ?. keeps a board without a picture from throwing.
    WriteLine($"Quest: {Scene.Text(board, "Quest Timer Text")} left, "
        + $"{Scene.Text(board, "Quest Input Text")} x {board.transform.Find("Quest Input Resource").GetComponent<Image>().sprite?.name} "
        + $"for {Scene.Text(board, "Quest Output Text")}; Money: {scene.Level.Money}");
    // Each tile is expected to carry its monolith as a direct child under its clone name.
    foreach (var tile in scene.Level.Matrix.Tiles.Values)
    {
        WriteLine($"Tile {tile.Index.Identifier}: y {tile.Element.position.y:F2}, target {tile.TargetY}, {tile.Nodes.Count} nodes, "
            + $"monolith at {tile.Element.Find("Monolith(Clone)").position}");
    }

    WriteLine($"Clock: {Scene.Text(scene.Clock, "Timer Text")}; "
        + $"fog: {RenderSettings.fogColor} at density {RenderSettings.fogDensity}");
}

// The scene as Unity would load it, with plain values; missing art is a named blank.
public class Scene
{
    public Level Level;
    public Inventory Inventory;
    public Production Kiln;
    public Production Furnace;
    public QuestBehavior Board;
    public TimerBehavior Clock;
    public Underwater Camera;

    /// <summary>
    /// The scene, the set of started behaviours and the pending destroys are all static. Without
    /// Clear, each Build (once per test) would keep the earlier objects, and Find or
    /// FindObjectsOfType would return them.
    /// </summary>
    public static Scene Build()
    {
        PlayerLoop.Clear();
        var scene = new Scene();
        var level = new GameObject("Level");
        scene.Level = level.AddComponent<Level>();
        scene.Level.StartTile = Child("Tile", level).transform;
        scene.Level.StartTile.gameObject.AddComponent<Biome>();
        scene.Level.Player = new GameObject("Player");
        // The player at (0, 1, 0) maps to index (0, 0), since Floor(0 / 10 + 0.5) is 0.
        scene.Level.Player.transform.position = new Vector3(0f, 1f, 0f);
        scene.Level.MonolithTemplate = new GameObject("Monolith");
        // The list index is the biome ID, as InstantiateTile picks TileTemplates[biomeID].
        // Template 1 is marked as biome 1, and template 0 keeps the default.
        scene.Level.TileTemplates = Templates("Tile Biome", 2);
        scene.Level.TileTemplates[1].AddComponent<Biome>().BiomeID = 1;
        scene.Level.TileTemplates[0].AddComponent<Biome>();
        // Twelve items match the twelve counts. Each needs a Rigidbody because SpawnItem sets its
        // velocity, and Instantiate copies the body into the clone.
        scene.Level.ItemTemplates = Templates("Item", 12);
        scene.Level.ItemTemplates.ForEach(item => item.AddComponent<Rigidbody>());
        scene.Level.ItemTextures = Enumerable.Range(0, 12).Select(i => new Sprite { name = "Item " + i }).ToList();

        scene.Level.ResourceSpawner = new GameObject("Resource Spawner");
        var spawner = scene.Level.ResourceSpawner.AddComponent<ResourceSpawner>();
        spawner.Level = level;
        spawner.PlayerCapsule = scene.Level.Player;
        spawner.Interval = 2;
        spawner.ResourcePrefabs = Templates("Resource", 8);
        // The offsets are indexed like the prefabs. The tests expect a type-3 node at local height
        // 0.5 and one new node every Interval, here 2 seconds.
        spawner.ResourceOffsets = new List<float> { 0.5f, 1f, 1.5f, 0.5f, 0.5f, 0.5f, 0.25f, 1f };

        var inventory = new GameObject("Inventory");
        scene.Inventory = inventory.AddComponent<Inventory>();
        // Quests draw only unlocked items, here 0 to 3.
        scene.Inventory.ItemUnlocks = new[] { true, true, true, true, false, false, false, false, false, false, false, false };
        scene.Inventory.ItemCounts = new[] { 5, 3, 0, 4, 0, 0, 0, 0, 0, 0, 0, 0 };
        // Found by name. The tests expect it to play on an accepted TryAdd and stay silent on a
        // refused one.
        Sound(new GameObject("Audio Put"), "Put");

        // ID 0 with 2 seconds makes the kiln, and ID 1 with 3 seconds the furnace. Each Hit clip
        // is replayed as a one-shot when the building drops an item.
        scene.Kiln = Building("Charcoal Kiln", 0, 2f, new Vector3(5f, 0f, 2f), level, inventory);
        scene.Furnace = Building("Furnace", 1, 3f, new Vector3(-5f, 0f, 2f), level, inventory);

        var board = new GameObject("Quest Board");
        scene.Board = board.AddComponent<QuestBehavior>();
        scene.Board.Level = level;
        scene.Board.Inventory = inventory;
        scene.Board.AudioSuccess = Sound(board, "Success");
        scene.Board.AudioFail = Sound(board, "Fail");
        scene.Board.AudioNewQuest = Sound(board, "New Quest");
        // Each new quest multiplies Difficulty by DifficultyIncrease, which grows by
        // DifficultyIncreaseIncrease. So 1 becomes 1.1, then 1.1 × 1.111, as 1.111 is 1.1 × 1.01.
        scene.Board.TimeInterval = 20f;
        scene.Board.Difficulty = 1f;
        scene.Board.DifficultyIncrease = 1.1f;
        scene.Board.DifficultyIncreaseIncrease = 1.01f;
        // Scene.Text finds these children by their exact names.
        foreach (var text in new[] { "Quest Timer Text", "Quest Input Text", "Quest Output Text" })
        {
            Child(text, board).AddComponent<TextMeshProUGUI>();
        }

        Child("Quest Input Resource", board).AddComponent<Image>();

        scene.Clock = new GameObject("Timer").AddComponent<TimerBehavior>();
        Child("Timer Text", scene.Clock.gameObject).AddComponent<TextMeshProUGUI>();

        scene.Camera = new GameObject("Main Camera").AddComponent<Underwater>();
        scene.Camera.transform.position = new Vector3(0f, 2f, 0f);
        scene.Camera.ColorNormal = new Color(0.5f, 0.8f, 1f);
        scene.Camera.ColorFog = new Color(0f, 0.2f, 0.4f);
        return scene;
    }

    // Frames of a quarter second, for the given time.
    public void Run(float seconds)
    {
        // 0.25 is a power of two, so the sum stays exact and the loop runs seconds / 0.25 frames,
        // rounded up. So 1 gives 4 and 3599.75 gives 14399, while 0.3 would give 2.
        for (float time = 0f; time < seconds; time += 0.25f)
        {
            PlayerLoop.Run(0.25f);
        }
    }

    // The text that a child of the owner shows.
    public static string Text(Component owner, string child)
    {
        // Find looks only at direct children. A missing child or text component makes this throw.
        return owner.transform.Find(child).GetComponent<TextMeshProUGUI>().text;
    }

    private static Production Building(string name, int buildingID, float interval, Vector3 position, GameObject level, GameObject inventory)
    {
        var building = new GameObject(name);
        building.transform.position = position;
        building.AddComponent<Hit>().AudioSource = Sound(building, "Hit " + name);
        var production = building.AddComponent<Production>();
        production.BuildingID = buildingID;
        production.Interval = interval;
        production.Level = level;
        production.Inventory = inventory;
        return production;
    }

    /// <summary>
    /// The clip is a named blank so that Show can print its name. Adding the source does not play
    /// it.
    /// </summary>
    private static AudioSource Sound(GameObject owner, string clip)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Named "Item 0" up to "Item 11", so the clones come out as "Item 1(Clone)" and so on, the
    /// names the tests search for.
    /// </summary>
    private static List<GameObject> Templates(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => new GameObject(name + " " + i)).ToList();
    }
}
