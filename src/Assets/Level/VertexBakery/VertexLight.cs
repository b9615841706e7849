/*
 * A point light evaluated on the CPU for vertex baking and harmonics sampling. Initialize caches
 * the world position, and every query uses that cached value. GetColorAtPoint combines a linear
 * falloff over range with a facing term taken from the dot product of the light direction and the
 * normal. The temp fields are shared scratch state, so concurrent queries on one light would
 * overwrite each other.
 */
using UnityEngine;

public class VertexLight : MonoBehaviour
{
    public Color color;
    public float intensity;
    public float range;
    public float ambient;

    protected Vector3 position;

    protected Vector3 tempPositionOffset;
    protected Vector3 tempDirection;
    protected float tempBrightness;

    private void Awake()
    {
        Initialize();
    }

    public virtual void Initialize()
    {
        // The light's later movement is ignored until Initialize runs again; BakeGroup does this
        // before each bake.
        position = transform.position;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = color;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    public virtual Vector3 GetLightOffsetFromPoint(Vector3 inputPoint)
    {
        return position - inputPoint;
    }

    /// <summary>
    /// Uses a caller-supplied distance, brightness and direction, and does not apply intensity.
    /// </summary>
    public virtual Color GetColorAtPointSingular(Vector3 inputPoint, Vector3 inputNormal, float lightDistance, float brightnessAtPoint, Vector3 lightDirection)
    {
        if (lightDistance > range)
        {
            return Color.black;
        }

        tempBrightness = Map.map(Vector3.Dot(lightDirection, inputNormal), -1f, 1f, ambient * 0.5f, brightnessAtPoint);

        return (color * tempBrightness);
    }

    public virtual Color GetColorAtPoint(Vector3 inputPoint, Vector3 inputNormal)
    {
        tempPositionOffset = position - inputPoint;
        // tempBrightness first holds the distance and only later the brightness.
        tempBrightness = tempPositionOffset.magnitude;

        if (tempBrightness > range)
        {
            return Color.black;
        }

        tempDirection = tempPositionOffset / tempBrightness;

        // This gives a linear falloff. With range 10 and distance 5, the value is 1 - 0.5 = 0.5.
        // At distance 0 it is 1, and at the range edge it is 0.
        tempBrightness /= range;
        tempBrightness = 1f - tempBrightness;
        // The facing term is the dot product in -1 to 1. Map.map bounds its output by ambient
        // times 0.5 and the falloff value from above.
        tempBrightness = Map.map(Vector3.Dot(tempDirection, inputNormal), -1f, 1f, ambient * 0.5f, tempBrightness);

        tempBrightness *= intensity;

        return (color * tempBrightness);
    }
}
