using UnityEngine;

public class RoomObject : MonoBehaviour
{
    public Room room;
    public GameObject propParent;
    public VertexLight roomLight;
    public float lightPadding = 1f;

    // Lets the room's light reach every corner of the room
    public void AdjustLight()
    {
        Vector3 reach = new Vector3((room.max.x - room.min.x + 1) * 0.5f, roomLight.transform.localPosition.y, (room.max.y - room.min.y + 1) * 0.5f);
        roomLight.range = reach.magnitude + lightPadding;
    }
}
