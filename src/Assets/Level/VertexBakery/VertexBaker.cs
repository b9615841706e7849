/*
 * Holds the scene's list of baking groups and exposes the most recently awakened baker through a
 * static instance. It also keeps the overall operation counts that the groups read to report bake
 * progress. Update runs a countdown timer: while refresh is set, the timer reloads to refreshRate
 * each time it reaches zero, and otherwise it stays at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class VertexBaker : MonoBehaviour
{
    public static VertexBaker instance;

    public List<VertexBakingGroup> bakingGroups;

    public bool refresh;
    public float refreshRate;
    float timer;

    public int numOperations = 0;
    public int numOperationsSoFar = 0;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (refresh)
        {
            if (timer <= 0f)
            {
                timer = refreshRate;
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }
        else
        {
            timer = 0f;
        }
    }

    /// <summary>
    /// This total is only correct once every group has run SetNumberOfOperations. BakeGroup reads
    /// the total as its denominator for progress.
    /// </summary>
    public void SetNumOperations()
    {
        numOperations = 0;
        for (int i = 0; i < bakingGroups.Count; i++)
        {
            VertexBakingGroup tempVbg = bakingGroups[i];
            numOperations += tempVbg.numOperations;
        }
    }

    /// <summary>
    /// Ignores the point and returns default, all-zero harmonics.
    /// </summary>
    public SphericalHarmonicsL2 SampleLightAtPoint(Vector3 point)
    {
        return new SphericalHarmonicsL2();
    }
}
