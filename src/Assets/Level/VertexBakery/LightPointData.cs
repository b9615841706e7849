/*
 * A plain container for one sampled point: its position, its normal and a distance.
 */
using UnityEngine;

public class LightPointData
{
    public float distance;
    public Vector3 point;
    public Vector3 normal;
}
