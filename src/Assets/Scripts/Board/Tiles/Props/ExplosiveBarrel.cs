/*
 * Turns a board prop into a one-shot explosive. On Start it registers itself by grid cell in
 * ExplosiveBarrelManager. Explode flattens its tile and starts a coroutine that plays effects,
 * waits a quarter second, applies an effect to creatures on the eight surrounding tiles and sets
 * off any registered barrel there, so a chain spreads one 0.25 s step at a time before each barrel
 * unregisters and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrel : MonoBehaviour
{
    public Vector2Int position;
    public string effectID;

    public ParticleSystem particleEffect;

    /// <summary>
    /// Set by the first Explode call, so when a chain reaches this barrel again nothing happens.
    /// </summary>
    private bool exploded = false;

    public Sound sound;

    // Start is called before the first frame update
    void Start()
    {
        // World x and z are rounded to the board cell, e.g. (3.02, 0, 7.49) becomes (3, 7);
        // ExplosiveBarrelManager.instance must already be set by its Awake, and Dictionary.Add
        // throws if another barrel already holds this cell.
        position = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
        ExplosiveBarrelManager.instance.barrels.Add(position, this);
    }

    [ContextMenu("Boom")]
    public void ExplodeTest()
    {
        Explode(GameSession.instance.players[0].creature);
    }

    public void Explode(Creature sourceCreature)
    {
        if (!exploded)
        {
            exploded = true;

            // The tile is cleared at once, before the delayed blast, so the cell is open flat
            // ground from this frame on.
            Tile tile = GameSession.instance.currentBoard[position.x, position.y];
            tile.type = TileType.Flat;
            tile.isProp = false;
            StartCoroutine(ExplodeRountine(sourceCreature));
        }
    }

    public IEnumerator ExplodeRountine(Creature sourceCreature)
    {
        particleEffect.Play();
        // Unparenting keeps the particles alive after Destroy(gameObject) at the end; they are
        // removed on their own five seconds later.
        particleEffect.transform.parent = null;
        sound.Play(sound.audioClips[0], -1f);

        Destroy(particleEffect.gameObject, 5f);

        yield return new WaitForSeconds(0.25f);

        // All eight surrounding cells, diagonals included; any the board returns as null are
        // skipped in the loop.
        List<Tile> neighbors = new List<Tile>();
        neighbors.Add(GameSession.instance.currentBoard[position.x + 1, position.y]);
        neighbors.Add(GameSession.instance.currentBoard[position.x - 1, position.y]);
        neighbors.Add(GameSession.instance.currentBoard[position.x, position.y + 1]);
        neighbors.Add(GameSession.instance.currentBoard[position.x, position.y - 1]);
        neighbors.Add(GameSession.instance.currentBoard[position.x + 1, position.y + 1]);
        neighbors.Add(GameSession.instance.currentBoard[position.x - 1, position.y - 1]);
        neighbors.Add(GameSession.instance.currentBoard[position.x + 1, position.y - 1]);
        neighbors.Add(GameSession.instance.currentBoard[position.x - 1, position.y + 1]);

        for (int i = 0; i < neighbors.Count; i++)
        {
            Tile neighbor = neighbors[i];

            if (neighbor == null)
            {
                continue;
            }

            if (neighbor.occupier != null)
            {
                // Each occupant receives the effect looked up by effectID, credited to
                // sourceCreature, with a last argument derived from the current level through
                // Map.map.
                neighbor.occupier.AddEffect(EffectManager.instance.GetEffectByID(effectID), sourceCreature, CreatureColor.None, Map.map(GameSession.instance.level, 0, 1, 1f, 1.125f));
            }

            if (ExplosiveBarrelManager.instance.barrels.ContainsKey(neighbor.position))
            {
                // Neighbor barrels get the same sourceCreature, so creatures hit further along a
                // chain are still credited to the one who set off the first barrel.
                ExplosiveBarrelManager.instance.barrels[neighbor.position].Explode(sourceCreature);
            }
        }

        // Unregistering happens after the loop, so barrels triggered above can still find this
        // one, but its exploded flag stops them re-triggering it.
        ExplosiveBarrelManager.instance.barrels.Remove(position);
        Destroy(gameObject);
    }
}
