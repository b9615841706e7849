/*
 * Describes a grid ability as serializable data and carries out one use of it. Activate plays the
 * light, sound and particles, spends batteries and registers any cooldown. It then asks
 * GetAffectedTiles which tiles the ability's shape reaches, applies the effect to every reached
 * tile that is not blocked and holds an occupier or a barrel, and draws a line to the nearest such
 * tile, or the farthest when penetrating. GetAffectedTiles turns the stored offset pattern toward
 * the aim direction and walks each offset outward until range runs out or something stops it. The
 * CanHit overloads reuse that walk, or a Manhattan distance, to answer targeting questions for AI
 * goals.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AffectedTilePosition {
    /// <summary>
    /// Offset from the origin tile, stored as if aiming North (NorthEast for the diagonal list),
    /// since RotateTilePositionTo leaves those directions unchanged.
    /// </summary>
    public Vector2Int position;
    /// <summary>
    /// Copied into every hit made from this offset and returned by CanHit as damageAmount.
    /// </summary>
    public float splashRatio = 1.0f;

    public AffectedTilePosition(Vector2Int newPosition, float newSplashRatio)
    {
        position = newPosition;
        splashRatio = newSplashRatio;
    }
}

[System.Serializable]
public class AffectedTileHit
{
    public Tile tile;
    public AffectedTilePosition affectedTilePosition;
    /// <summary>
    /// Activate skips hits with this set. GetAffectedTiles in this class always builds hits with it
    /// false.
    /// </summary>
    public bool blocked;

    public AffectedTileHit(Tile newTile, AffectedTilePosition newAffectedTilePosition, bool newBlocked)
    {        
        tile = newTile;
        affectedTilePosition = newAffectedTilePosition;
        blocked = newBlocked;
    }
}

/// <summary>
/// Class that represents an ability
/// Not supposed to be attached to any game object, instead other classes should instantiate and use this class as a promise for activating abilities, find their damage and cost ect
/// </summary>
[System.Serializable]
public class Ability
{
    public string id;

    //the animation this ability should invoke on the unit using it
    public string animationID;

    //list of positions in which squares could be hit (and the spread ratio when a direction is added)
    public List<AffectedTilePosition> affectedPositions;
    /// <summary>
    /// Used instead of affectedPositions whenever the aim direction is diagonal.
    /// </summary>
    public List<AffectedTilePosition> affectedPositionsDiagonal;

    public GameObject particlePrefab;
    public GameObject positionalParticlePrefab;
    public GameObject lineRendererPrefab;    

    /// <summary>
    /// When set, a None or Center direction is treated as North, and each offset is checked at a
    /// single step instead of being walked out to range.
    /// </summary>
    public bool useLocation;
    public bool useCenter;
    public bool useCorners;
    
    public bool selfOnly;
    public bool canSelf;
    public bool weaponAbility;
    public bool itemAbility;
    public bool batteryAbility;
    /// <summary>
    /// Chooses the left hand as the origin for particles and the line renderer; otherwise the right
    /// hand is used.
    /// </summary>
    public bool lefty;
    public bool useCreatureColor;
    public bool tintParticlesToDamageColor;
    public float delayBefore = 0f;
    public float delayAfter;

    /// <summary>
    /// Added to the creature's Range stat to give the number of steps walked per offset, except for
    /// location abilities.
    /// </summary>
    public int extraRange;
    public int cooldownLength;
    public int batteries;    
    /// <summary>
    /// A penetrating ability keeps walking past living occupiers, and its line is drawn to the
    /// farthest hit instead of the nearest.
    /// </summary>
    public bool penetrating;

    public AbilityLightSettings abilityLightSettings;

    public AudioClip activateSound;
    public string effectID;

    public virtual void Activate(Creature sourceCreature, Vector2Int position, Direction direction, object[] parameters = null)
    {
        //make a flashlight temporarily flash in the ability's color
        GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Creature, delayBefore + delayAfter);

        if (tintParticlesToDamageColor)
        {
            // Overwrites the stored light colour, so the tint stays set on this ability after the
            // call.
            abilityLightSettings.color = ParticleTinter.instance.particleColors[(int)sourceCreature.damageColor];
        }
        
        // The light sits 0.75 units above the caster's tile and is turned to face the aim
        // direction.
        AbilityLightManager.instance.ActivateAbilityLight(0, sourceCreature.currentTile.GetWorldPosition() + Vector3.up* 0.75f, Tile.DirectionToRotation(direction), abilityLightSettings);
        
        sourceCreature.currentBatteries -= batteries;
        sourceCreature.creatureAudioSource.Play(activateSound, -1);

        Vector3 rayOrigin = lefty ? sourceCreature.leftHandParticleSource.position : sourceCreature.rightHandParticleSource.position;        

        CreateParticles(rayOrigin, direction, sourceCreature);
        // Grid x and y become world x and z at height 0.
        CreatePositionalParticles(new Vector3(position.x, 0, position.y), direction, sourceCreature);

        if (cooldownLength > 0)
        {
            // A cooldownLength of zero or less registers no cooldown. Otherwise the cooldown is
            // one longer than the field.
            sourceCreature.AddCooldown(new Cooldown(this, cooldownLength + 1));
        }

        //get the affected tiles
        List<AffectedTileHit> affectedTiles = GetAffectedTiles(position, direction, sourceCreature.GetStatValue(StatType.Range, true));

        //find the closest (or farthest when penetrating) tile that has something in it:

        AffectedTileHit tile;

        //creature, close or far
        AffectedTileHit selectedTile = null;
        // Starting value for the distance search: very large when looking for the nearest hit, and
        // 0 when a penetrating ability looks for the farthest.
        float tempDist = 100000;
        if (penetrating)
        {
            tempDist = 0;
        }

        for (int i = 0; i < affectedTiles.Count; i++)
        {
            tile = affectedTiles[i];



            //might be null depending on input position
            if (tile.tile != null)
            {
                if (!tile.blocked)
                {
                    //if the tile has a creature in it
                    if (tile.tile.occupier != null ||
                        //OR the tile has a barrel
                        ExplosiveBarrelManager.instance.barrels.ContainsKey(tile.tile.position))
                    {
                        // The effect goes to every qualifying tile. The nearest or farthest choice
                        // below only decides where the line renderer ends.
                        AddEffectToTile(tile, EffectManager.instance.GetEffectByID(effectID), sourceCreature, parameters);

                        // Measured in world space between the caster's tile and the hit tile.
                        float currentDist = Vector3.Distance(sourceCreature.currentTile.GetWorldPosition(), tile.tile.GetWorldPosition());

                        if (penetrating)
                        {
                            if (currentDist > tempDist)
                            {
                                tempDist = currentDist;
                                selectedTile = tile;
                            }
                        }
                        else
                        {
                            if (currentDist < tempDist)
                            {
                                tempDist = currentDist;
                                selectedTile = tile;
                            }
                        }
                    }
                }
            }
        }

        if (selectedTile != null)
        {
            // Adds the ray origin's height to the tile position so the beam ends at hand height.
            CreateLineRenderer(rayOrigin, selectedTile.tile.GetWorldPosition() + new Vector3(0, rayOrigin.y, 0), sourceCreature);
        }
    }

    /// <summary>
    /// The base version affects only a creature on the tile, so a tile holding just a barrel gets
    /// nothing here.
    /// </summary>
    public virtual void AddEffectToTile(AffectedTileHit tileHit, Effect effect, Creature sourceCreature, object[] parameters)
    {        
        if (tileHit.tile.occupier != null)
        {
            tileHit.tile.occupier.AddEffect(EffectManager.instance.GetEffectByID(effectID), sourceCreature, parameters);
        }
    }

    /// <summary>
    /// Shallow copy: the array is new, but its elements are the same references.
    /// </summary>
    public object[] CopyParameters(object[] input)
    {
        object[] output = new object[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            output[i] = input[i];
        }

        return output;
    }

    /// <summary>
    /// instantiate/position/rotate particles as needed
    /// </summary>
    /// <param name="position"></param>
    /// <param name="direction"></param>
    /// <param name="sourceCreature"></param>
    public void CreateParticles(Vector3 position, Direction direction, Creature sourceCreature)
    {
        if (particlePrefab != null)
        {
            // The particles are turned about the vertical axis to match the aim direction and are
            // removed after 5 seconds.
            GameObject theParticles = UnityEngine.Object.Instantiate(particlePrefab, position, Quaternion.Euler(0f, Tile.DirectionToRotation(direction), 0f));

            if (tintParticlesToDamageColor)
            {
                ParticleTinter.instance.TintParticles(theParticles.transform, (int)sourceCreature.damageColor);
            }

            UnityEngine.Object.Destroy(theParticles, 5f);
        }
    }

    public void CreatePositionalParticles(Vector3 position, Direction direction, Creature sourceCreature)
    {
        if (positionalParticlePrefab != null)
        {
            GameObject theParticles = UnityEngine.Object.Instantiate(positionalParticlePrefab, position, Quaternion.Euler(0f, Tile.DirectionToRotation(direction), 0f));

            if (tintParticlesToDamageColor)
            {
                ParticleTinter.instance.TintParticles(theParticles.transform, (int)sourceCreature.damageColor);
            }

            UnityEngine.Object.Destroy(theParticles, 5f);
        }
    }

    public void CreateLineRenderer(Vector3 pointA, Vector3 pointB, Creature sourceCreature)
    {        
        if (lineRendererPrefab != null)
        {
            GameObject theLineRenderer = UnityEngine.Object.Instantiate(lineRendererPrefab, pointA, Quaternion.identity);
            // The prefab must carry a LineRendererAnimator. The object is destroyed one second
            // after its animation length.
            LineRendererAnimator lra = theLineRenderer.GetComponent<LineRendererAnimator>();
            
            if (tintParticlesToDamageColor)
            {
                lra.tintColor = ParticleTinter.instance.particleColors[(int)sourceCreature.damageColor];
            }

            lra.PlayAnimation(pointA, pointB, 0);
            UnityEngine.Object.Destroy(theLineRenderer, lra.animationLength + 1f);
        }
    }

    /// <summary>
    /// Rotates a North-facing offset into the target direction. With offset (0,1): East gives
    /// (1,0), South gives (0,-1), West gives (-1,0). With diagonal offset (1,1): SouthEast gives
    /// (1,-1), SouthWest gives (-1,-1), NorthWest gives (-1,1).
    /// </summary>
    public Vector2Int RotateTilePositionTo(Vector2Int position, Direction targetDirection)
    {
        // Any direction not named below, such as Center, matches no branch, so (0,0) is returned.
        Vector2Int newPosition = new Vector2Int();

        if (targetDirection == Direction.North || targetDirection == Direction.NorthEast)
        {
            return new Vector2Int(position.x, position.y);
        }
        else if (targetDirection == Direction.South || targetDirection == Direction.SouthWest)
        {           
            newPosition.x = -position.x;
            newPosition.y = -position.y;
        }
        else if (targetDirection == Direction.East || targetDirection == Direction.SouthEast)
        {            
            newPosition.x = position.y;
            newPosition.y = -position.x;
        }
        else if (targetDirection == Direction.West || targetDirection == Direction.NorthWest)
        {            
            newPosition.x = -position.y;
            newPosition.y = position.x;
        }

        return newPosition;
    }

    /// <summary>
    /// For each offset in the chosen list, takes steps 1..max from the origin along the rotated
    /// offset and keeps each valid tile as a hit. A ray ends at the first invalid tile, or at a
    /// living occupier unless the ability is penetrating.
    /// </summary>
    public virtual List<AffectedTileHit> GetAffectedTiles(Vector2Int position, Direction direction, int range)
    {
        List<AffectedTileHit> returnList = new List<AffectedTileHit>();
        List<AffectedTilePosition> tempAffectedTilePositions = new List<AffectedTilePosition>();

        // A direction-based ability with no direction reaches nothing.
        if (direction == Direction.None)
        {
            if (useLocation)
            {
                direction = Direction.North;
            }
            else
            {
                return returnList;
            }
        }

        if (direction == Direction.Center && useLocation)
        {
            direction = Direction.North;
        }

        if (Tile.IsDirectionDiagonal(direction))
        {
            tempAffectedTilePositions = affectedPositionsDiagonal;
        }
        else
        {
            tempAffectedTilePositions = affectedPositions;
        }

        //these 4/8 shapes will have their origin point at 0,0. add the original tile position to these, and continually check
        //each of them from 0 to range to check if there is an object there        
        for (int i = 0; i < tempAffectedTilePositions.Count; i++)
        {
            Vector2Int tempPosition = RotateTilePositionTo(tempAffectedTilePositions[i].position, direction);

            // Example: range 3 and extraRange 1 walk steps 1 to 4. A location ability always takes
            // one step.
            int max = 1;

            if (!useLocation)
            {
                max = range + extraRange;
            }

            for (int j = 1; j < max + 1; j++)
            {
                // The step multiplies the whole offset, so (2,1) at step 2 lands on origin +
                // (4,2), and the tiles between are never checked.
                Vector2Int newPosition = new Vector2Int(position.x + (tempPosition.x * j), position.y + (tempPosition.y * j));
                
                Tile tempTile = GameSession.instance.currentBoard[newPosition.x, newPosition.y];

                bool validTile = true;

                if (tempTile == null)
                {
                    validTile = false;
                }
                else
                {
                    // Any non-flat tile ends the ray unless it holds a barrel.
                    if (tempTile.type != TileType.Flat && !ExplosiveBarrelManager.instance.barrels.ContainsKey(tempTile.position))
                    {
                        validTile = false;
                    }

                    // Tiles with no room, or in a room not yet discovered, also end the ray.
                    if (tempTile.sourceRoom == null)
                    {
                        validTile = false;
                    }
                    else if (!tempTile.sourceRoom.discovered)
                    {
                        validTile = false;
                    }
                }

                if (validTile)
                {
                    // The hit keeps the offset's splash ratio, so every step along one ray shares
                    // the same ratio.
                    returnList.Add(new AffectedTileHit(tempTile, new AffectedTilePosition(newPosition, tempAffectedTilePositions[i].splashRatio), false));

                    //stop going in a direction if the tile isnt a penetrating tile and it has a creature in it
                    if (tempTile.occupier != null && tempTile.occupier.dead == false && penetrating == false)
                    {
                        // A dead occupier does not stop the ray.
                        break;
                    }
                }
                else
                {
                    // An invalid tile ends the ray for this offset. Later offsets still get
                    // walked.
                    break;
                }                
            }
        }
        
        return returnList;
    }

    /// <summary>
    /// Passes when the Manhattan distance is within the turn creature's Range stat plus its active
    /// ability's extraRange. Example: from (0,0) to (2,3) the distance is 5, so Range 4 with
    /// extraRange 1 passes.
    /// </summary>
    public bool CanHit(Tile sourceTile, Tile targetTile, int range)
    {
        return Vector2Int.DistanceMan(sourceTile.position, targetTile.position) <= GameSession.instance.turnCreature.GetStatValue(StatType.Range, true) + GameSession.instance.turnCreature.activeAbility.extraRange;
    }

    /// <summary>
    /// Walks the ability's shape from sourceTile using the turn creature's Range. It returns the
    /// splash ratio of the first hit on targetTile, or -1 when no hit lands there.
    /// </summary>
    public bool CanHit(Tile sourceTile, Tile targetTile, int range, Direction aimDirection, out float damageAmount)
    {
        List<AffectedTileHit> affectedTiles = GetAffectedTiles(sourceTile.position, aimDirection, GameSession.instance.turnCreature.GetStatValue(StatType.Range, true));

        for (int i = 0; i < affectedTiles.Count; i++)
        {
            if (Vector2Int.Equivalent(affectedTiles[i].tile.position, targetTile.position))
            {
                damageAmount = affectedTiles[i].affectedTilePosition.splashRatio;
                return true;
            }
        }

        damageAmount = -1f;
        return false;
    }

    /// <summary>
    /// Same walk as the overload above, reporting only whether targetTile is reached.
    /// </summary>
    public bool CanHit(Tile sourceTile, Tile targetTile, int range, Direction aimDirection)
    {
        List<AffectedTileHit> affectedTiles = GetAffectedTiles(sourceTile.position, aimDirection, GameSession.instance.turnCreature.GetStatValue(StatType.Range, true));

        for (int i = 0; i < affectedTiles.Count; i++)
        {
            if (Vector2Int.Equivalent(affectedTiles[i].tile.position, targetTile.position))
            {                
                return true;
            }
        }
        
        return false;
    }
}
