/*
 * Holds the sound that a building replays as a one-shot when it drops an item.
 */
using UnityEngine;

public class Hit : MonoBehaviour
{
    public AudioSource AudioSource;
}
