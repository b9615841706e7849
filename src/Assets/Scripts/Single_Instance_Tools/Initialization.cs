using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class Initialization : MonoBehaviour
{
    // Platforms to include
    public List<PlatformManager.Platform> platformsToInclude;

    // Prefabs for platform
    public GameObject airConsolePrefab;

	// Use this for initialization
	void Start ()
    {
        // Pushes Unity's current quality level into the options first.
        GameOptions.instance.SetQuality(QualitySettings.GetQualityLevel());

        // Use platforms
        for (int i = 0; i < platformsToInclude.Count; i++)
        {
            // Platforms are registered here, before the AirConsole check below reads them.
            PlatformManager.UsePlatforms(platformsToInclude[i]);
        }

        // Instantiate platform prefabs
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
        {
            Instantiate(airConsolePrefab, Vector3.zero, Quaternion.identity);
            // Runs only when AirConsole is in use, and after its prefab has been created.
            AirConsoleManager.instance.Init();
        }

        // Proceed to menu after initialization
        SceneManager.LoadScene("MainMenu");
    }
}
