/*
 * Manages one delivery quest at a time: deliver a number of one item before a timer runs out and
 * earn money. Shuffle picks a random unlocked item and a random amount, prices the reward, and
 * makes later quests harder. Update shows the timer, amount, reward and item icon every frame, and
 * replaces the quest when time runs out. Deliver checks the inventory through TryDeliver, moves
 * the items and reward, then starts a new quest.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestBehavior : MonoBehaviour
{
    public GameObject Level;
    public GameObject Inventory;
    public AudioSource AudioSuccess;
    public AudioSource AudioFail;
    public AudioSource AudioNewQuest;
    public float TimeInterval;
    public float Difficulty;
    public float DifficultyIncrease;
    public float DifficultyIncreaseIncrease;

    [HideInInspector]
    public float TimeLeft;
    [HideInInspector]
    public int InputItemID;
    [HideInInspector]
    public int InputItemCount;
    [HideInInspector]
    public int Reward;
    private bool started = false;

    void Start()
    {
        TimeLeft = TimeInterval;
    }

    void Update()
    {
        // The first quest is made in the first Update rather than in Start. It has no sound and a
        // fixed amount of 10.
        if (!started)
        {
            started = true;
            Shuffle(false, true);
        }

        TimeLeft -= Time.deltaTime;
        // An expired quest is simply replaced, with the new-quest sound and no penalty.
        if (TimeLeft < 0f)
        {
            TimeLeft = 0f;
            Shuffle();
        }

        var timeSpan = TimeSpan.FromSeconds(TimeLeft);
        transform.Find("Quest Timer Text").GetComponent<TextMeshProUGUI>().text =
            string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

        transform.Find("Quest Input Text").GetComponent<TextMeshProUGUI>().text =
            InputItemCount.ToString(System.Globalization.CultureInfo.InvariantCulture);

        transform.Find("Quest Output Text").GetComponent<TextMeshProUGUI>().text =
            Reward.ToString(System.Globalization.CultureInfo.InvariantCulture);

        var inputResource = transform.Find("Quest Input Resource").GetComponent<Image>();
        inputResource.sprite = Level.GetComponent<Level>().ItemTextures[InputItemID];
    }

    public void Shuffle(bool playAudio = true, bool firstTime = false)
    {
        TimeLeft = TimeInterval;

        var itemIDs = new System.Collections.Generic.List<int>();
        var inventory = Inventory.GetComponent<Inventory>();

        // Only item IDs 0 to 11 are considered, and at least one must be unlocked or indexing the
        // empty list fails.
        for (int i = 0; i < 12; i++)
        {
            if (inventory.ItemUnlocks[i])
            {
                itemIDs.Add(i);
            }
        }

        InputItemID = itemIDs[Global.Rng.Next(0, itemIDs.Count)];

        double r = Global.Rng.NextDouble();
        // The amount is chosen with these chances: 100 at 0.1%, 50 at 0.9%, 25 at 24%, 10 at 25%,
        // otherwise 5 (50%).
        if (firstTime)
        {
            InputItemCount = 10;
        }
        else if (r <= 0.001)
        {
            InputItemCount = 100;
        }
        else if (r <= 0.01)
        {
            InputItemCount = 50;
        }
        else if (r <= 0.25)
        {
            InputItemCount = 25;
        }
        else if (r <= 0.5)
        {
            InputItemCount = 10;
        }
        else
        {
            InputItemCount = 5;
        }

        // The reward is floored. For example, an item value of 2, an amount of 10 and a difficulty
        // of 1.5 give 30.
        Reward = (int) Math.Floor(Global.ItemValue[InputItemID] * InputItemCount * Difficulty);
        // Difficulty grows by a factor that itself grows each quest, so the increase compounds.
        Difficulty *= DifficultyIncrease;
        DifficultyIncrease *= DifficultyIncreaseIncrease;

        if (playAudio)
        {
            AudioNewQuest.Play();
        }
    }

    public void Deliver()
    {
        if (TryDeliver())
        {
            AudioSuccess.Play();
            Shuffle(true, false);
        }
        else
        {
            AudioFail.Play();
        }
    }

    private bool TryDeliver()
    {
        if (TimeLeft < 0f)
        {
            return false;
        }

        var inventory = Inventory.GetComponent<Inventory>();
        if (inventory.ItemCounts[InputItemID] < InputItemCount)
        {
            return false;
        }

        // Items are removed and money is added only after the full amount is confirmed, so a
        // failed delivery changes nothing.
        inventory.ItemCounts[InputItemID] -= InputItemCount;
        Level.GetComponent<Level>().Money += Reward;
        return true;
    }
}
