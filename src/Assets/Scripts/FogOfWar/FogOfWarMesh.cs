/*
 * Builds the geometric fog layer for a board. Initialize builds one static mesh that covers the
 * world outside the rooms' bounding box plus every run of wall tiles inside it, shares that mesh
 * with the minimap, and places one fog quad per room in the world and on the minimap. RevealRoom
 * and HideRoom switch those per-room covers by index, either at once or by animating the
 * "_RevealAmount" shader value over about 2.5 s. Room fog lists follow the order of board.rooms,
 * so a room's index in board.rooms selects its cover.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FogOfWarMesh : MonoBehaviour
{
    public static FogOfWarMesh instance;

    public Board board;

    public MeshFilter meshFilter;
    public GameObject roomFogPrefab;
    public GameObject minimapRoomFogPrefab;

    private Mesh mesh;
    private List<Vector3> verts;
    private Vector3[] normals;
    private List<int> tris;
    private List<GameObject> roomFogs;
    private List<GameObject> minimapRoomFogs;

    public MeshFilter minimapFogMesh;
    public Transform minimapFogParent;

    public AnimationCurve revealCurve;

    /// <summary>
    /// Edge length, in tiles, of the square area the outer fog frame covers.
    /// </summary>
    private float worldSize = 200;

    private void Awake()
    {
        instance = this;
    }

    public void Initialize()
    {
        // Resetting to the origin first keeps the room fogs created below at local positions equal
        // to their room coordinates once they are parented here.
        transform.position = new Vector3();
        mesh = new Mesh();
        verts = new List<Vector3>();
        tris = new List<int>();

        CreateMesh();
        // Must run after CreateMesh, since it sizes the normals array to the vertices just built.
        AddNormals();
        ConstructMesh();

        // Covers from an earlier board are destroyed before the lists are replaced; both lists are
        // indexed together, so they must stay the same length.
        if (roomFogs != null)
        {
            for (int i = 0; i < roomFogs.Count; i++)
            {
                Destroy(roomFogs[i]);
                Destroy(minimapRoomFogs[i]);
            }
        }
        roomFogs = new List<GameObject>();
        minimapRoomFogs = new List<GameObject>();

        CoverRooms();

        // The -0.5 shift lines quad edges at integer coordinates up with tiles centered on integer
        // positions, and moves the child room fogs by the same amount.
        transform.position = new Vector3(-0.5f, 1.11f, -0.5f);
    }

    //Mesh
    public void CreateMesh()
    {
        // min starts high and max low so that any room's bounds replace them.
        Vector2Int min = new Vector2Int(500, 500);
        Vector2Int max = new Vector2Int(0, 0);

        for (int i = 0; i < board.rooms.Count; i++)
        {
            Room room = board.rooms[i];

            if (room.min.x < min.x)
            {
                min.x = room.min.x;
            }
            if(room.max.x > max.x)
            {
                max.x = room.max.x;
            }
            if(room.min.y < min.y)
            {
                min.y = room.min.y;
            }
            if(room.max.y > max.y)
            {
                max.y = room.max.y;
            }
        }

        // Making max exclusive lets quads reach the far edge of the last tile: a room ending at x
        // = 20 gives a frame edge at 21.
        max.x++; max.y++;

        // Corner vertices for a frame of four quads around the rooms' bounding box, each spanning
        // out to worldSize.
        verts.Add(new Vector3(0, 0, 0));
        verts.Add(new Vector3(0, 0, min.y));
        verts.Add(new Vector3(worldSize, 0, min.y));
        verts.Add(new Vector3(worldSize, 0, 0));
        verts.Add(new Vector3(0, 0, max.y));
        verts.Add(new Vector3(0, 0, worldSize));
        verts.Add(new Vector3(worldSize, 0, worldSize));
        verts.Add(new Vector3(worldSize, 0, max.y));
        verts.Add(new Vector3(min.x, 0, max.y));
        verts.Add(new Vector3(min.x, 0, min.y));
        verts.Add(new Vector3(max.x, 0, min.y));
        verts.Add(new Vector3(max.x, 0, max.y));

        // Strip from z = 0 to min.y across the full width.
        tris.Add(0); tris.Add(1); tris.Add(2);
        tris.Add(2); tris.Add(3); tris.Add(0);

        // Strip from max.y to worldSize across the full width.
        tris.Add(4); tris.Add(5); tris.Add(6);
        tris.Add(6); tris.Add(7); tris.Add(4);

        // Left strip from x = 0 to min.x between min.y and max.y.
        tris.Add(1); tris.Add(4); tris.Add(8);
        tris.Add(8); tris.Add(9); tris.Add(1);

        // Right strip from max.x to worldSize between min.y and max.y.
        tris.Add(10); tris.Add(11); tris.Add(7);
        tris.Add(7); tris.Add(2); tris.Add(10);

        // Each row's consecutive wall tiles are merged into one quad; e.g. walls at x = 3, 4, 5
        // followed by floor at 6 give a quad from (3, y) to (6, y + 1).
        for (int y = min.y; y < max.y; y++) 
        {
            bool wallStreak = false;
            int streakStart = 0;

            for (int x = min.x; x < max.x; x++)
            {
                Tile tile = board[x, y];

                if (tile.type == TileType.Wall)
                {
                    if (!wallStreak)
                    {
                        streakStart = x;
                    }
                    wallStreak = true;
                }
                else
                {
                    if (wallStreak)
                    {
                        AddQuad(new Vector2Int(streakStart, y), new Vector2Int(x, y + 1));
                    }
                    wallStreak = false;
                }
            }
            // A run that reaches the end of the row is closed at max.x.
            if (wallStreak)
            {
                AddQuad(new Vector2Int(streakStart, y), new Vector2Int(max.x, y + 1));
            }
        }
    }

    /// <summary>
    /// Creates one world and one minimap fog quad per room, placed at its min corner and scaled to
    /// its inclusive size, e.g. min (2, 3) and max (6, 5) give a 5 × 3 scale.
    /// </summary>
    public void CoverRooms()
    {
        for(int i = 0; i < board.rooms.Count; i++)
        {
            Room room = board.rooms[i];

            GameObject roomFog = Instantiate(roomFogPrefab, new Vector3(room.min.x, 0, room.min.y), Quaternion.identity);
            roomFog.transform.localScale = new Vector3(room.max.x - room.min.x + 1, 1, room.max.y - room.min.y + 1);
            roomFog.transform.parent = transform;

            roomFogs.Add(roomFog);

            GameObject minimapRoomFog = Instantiate(minimapRoomFogPrefab, new Vector3(room.min.x, 0, room.min.y), Quaternion.identity);
            minimapRoomFog.transform.localScale = new Vector3(room.max.x - room.min.x + 1, 1, room.max.y - room.min.y + 1);
            minimapRoomFog.transform.parent = minimapFogParent;

            minimapRoomFogs.Add(minimapRoomFog);
        }
    }

    /// <summary>
    /// instant hides both covers at once; otherwise the world cover fades out while the minimap
    /// cover is hidden at once.
    /// </summary>
    public void RevealRoom(int roomIndex, bool instant)
    {
        if(instant)
        {
            roomFogs[roomIndex].SetActive(false);
            minimapRoomFogs[roomIndex].SetActive(false);
        }
        else
        {
            StartCoroutine(RevealRoomRountine(roomIndex));
        }
    }

    public IEnumerator RevealRoomRountine(int roomIndex)
    {
        minimapRoomFogs[roomIndex].SetActive(false);
        float timer = 0;
        while(timer < 1)
        {
            // Advancing by 0.4 per second makes the fade last about 2.5 s before the cover is
            // deactivated.
            timer += Time.deltaTime * 0.4f;
            roomFogs[roomIndex].GetComponent<Renderer>().material.SetFloat("_RevealAmount", revealCurve.Evaluate(timer));
            yield return null;
        }
        roomFogs[roomIndex].SetActive(false);
    }

    public void HideRoom(int roomIndex)
    {
        roomFogs[roomIndex].SetActive(true);
        // Resetting _RevealAmount to the curve's start undoes any earlier fade so the cover shows
        // fully again.
        roomFogs[roomIndex].GetComponent<Renderer>().material.SetFloat("_RevealAmount", revealCurve.Evaluate(0));
        minimapRoomFogs[roomIndex].SetActive(true);
    }

    //Mesh Calculations
    public void AddNormals()
    {
        // Every vertex of the flat fog faces straight up.
        Vector3 normal = Vector3.up;

        normals = new Vector3[verts.Count];
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = normal;
        }
    }

    /// <summary>
    /// Appends a flat quad from min to max in the x–z plane, indexing from the current vertex count
    /// so earlier geometry keeps its indices.
    /// </summary>
    public void AddQuad(Vector2Int min, Vector2Int max)
    {
        int startIndex = verts.Count;

        verts.Add(new Vector3(min.x, 0, min.y));
        verts.Add(new Vector3(min.x, 0, max.y));
        verts.Add(new Vector3(max.x, 0, max.y));
        verts.Add(new Vector3(max.x, 0, min.y));

        tris.Add(startIndex); tris.Add(startIndex + 1); tris.Add(startIndex + 2);
        tris.Add(startIndex + 2); tris.Add(startIndex + 3); tris.Add(startIndex);
    }

    /// <summary>
    /// The world fog and the minimap fog share one Mesh instance, so changes to it appear in both.
    /// </summary>
    public void ConstructMesh()
    {
        mesh.vertices = verts.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.normals = normals;
        meshFilter.mesh = mesh;

        minimapFogMesh.mesh = mesh;
    }
}
