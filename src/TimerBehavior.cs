/*
 * Counts real playing time from the frame delta and writes it each frame to the "Timer Text"
 * label.
 */
using System;
using TMPro;
using UnityEngine;

public class TimerBehavior : MonoBehaviour
{
    public float TimePlayed = 0f;

    void Start()
    {
    }

    void Update()
    {
        TimePlayed += Time.deltaTime;

        var timeSpan = TimeSpan.FromSeconds(TimePlayed);
        string time;

        // TimeSpan.Hours is the hour component only, so after a full day the hour display wraps
        // back to zero.
        if (timeSpan.Hours > 0)
        {
            time = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            time = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }

        transform.Find("Timer Text").GetComponent<TextMeshProUGUI>().text = time;
    }
}
