using UnityEngine;

public class Biome : MonoBehaviour
{

    /// <summary>
    /// Public, so Unity serializes it and the Inspector can set it.
    /// </summary>
    public int BiomeID;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
