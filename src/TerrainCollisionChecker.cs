/*
 * Adjusts the golf ball's bounce and rolling drag to match the painted terrain layer under it, and
 * plays the bounce sound and particle effect paired with that layer. Shot start and end events
 * from the ball drive the cycle: ShotStart resets physics, starts a drag updater at once and
 * starts a height checker after one second, and ShotEnd stops both and resets again. The checker
 * samples terrain height each physics step and, when the ball is close to the ground, looks up the
 * dominant layer in a cached alphamap and lowers bounciness. The updater adds drag each step while
 * collision events report the ball grounded. Layers are matched to terrainCollisionData entries by
 * diffuse texture name, and the entry's list position selects its drag, bounce, effect and sound.
 */
using System.Collections;
using System.Collections.Generic;
using JimmysUnityUtilities;
using UnityEngine;

[RequireComponent(typeof(Terrain))]
public class TerrainCollisionChecker : MonoBehaviour
{
    private GameController gameController;
    private GameObject golfBall;
    [SerializeField] private bool golfBallGrounded;
    [SerializeField] private bool golfBallAboutToBeGrounded;
    private Terrain ThisTerrain;
    private TerrainData ThisTerrainData => ThisTerrain.terrainData;
    /// <summary>
    /// Alphamap weights read once in Start and indexed as [z, x, layer]. Later repainting of the
    /// terrain is not reflected here.
    /// </summary>
    private float[,,] CachedTerrainAlphamapData;

    /// <summary>
    /// Per-texture surface data on the same GameObject. Its list positions line up with the
    /// textures it returns, which is why each lookup loop counts its position.
    /// </summary>
    private terrainCollisionData tcd;
    private Coroutine ballPhysicsChecker = null;
    private Coroutine ballDragUpdater = null;

    /// <summary>
    /// Dominant layer index shared by the checker and the drag updater. -1 means the ball was
    /// outside the alphamap, and the bounce and drag updates then leave the ball unchanged.
    /// </summary>
    private int terrainTextureIndex = 0;
    /// <summary>
    /// Limits the bounciness reduction to once per approach to the ground. It is cleared on each
    /// ball collision and on each physics reset.
    /// </summary>
    private bool hasUpdatedBounce = false;

    private float ballHeight = 0;
    
    private Collider ballCollider = null;
    private PhysicMaterial ballPhysicMat = null;
    private Rigidbody ballRigidbody = null;
    void Start()
    {
        ThisTerrain = GetComponent<Terrain>();
        tcd = GetComponent<terrainCollisionData>();
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        golfBall = gameController.GetMoveBall().gameObject;
        ballRigidbody = golfBall.GetComponent<Rigidbody>();
        // ThisTerrain must be assigned first, because ThisTerrainData reads it.
        CachedTerrainAlphamapData = ThisTerrainData.GetAlphamaps(0, 0, ThisTerrainData.alphamapWidth, ThisTerrainData.alphamapHeight);
        ballCollider = (Collider)golfBall.GetComponent(typeof(Collider));
        ballPhysicMat = ballCollider.material;

        // These listeners are the only place the coroutines are started and stopped, so the
        // terrain checks run only between a shot's start and end.
        gameController.GetMoveBall().onShotStart.AddListener(() => ShotStart());
        gameController.GetMoveBall().onShotEnd.AddListener(() => ShotEnd());
        gameObject.layer = LayerMask.NameToLayer("SeeThrough");
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Ball"))
        {
            golfBallGrounded = true;
            // Clearing the flag lets the next near-ground check lower bounciness again for the
            // following bounce.
            hasUpdatedBounce = false;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider.CompareTag("Ball"))
        {
            golfBallGrounded = false;
            // Resets drag to its base value when the ball leaves the ground, so drag added while
            // rolling does not carry into flight.
            golfBall.GetComponent<Rigidbody>().drag = 0.4f;
        }
    }
    
    public void PlayBallCollisionAudio()
    {
        // Get the name of the texture the ball has landed on.
        string currentTextureName = ThisTerrainData.terrainLayers[GetDominantTextureIndexAt(golfBall.transform.position)].diffuseTexture.name;
        // Create a loop counter
        int loopCount = 0; 

        // If the name of the texture the ball has landed on matches, play the corrisponding audio clip
        // bassed on the modifiers created in the mapping config.
        foreach (var texture in tcd.GetTextures())
        {
            if (texture.name == currentTextureName)
            {
                // Downward or zero vertical speed is replaced by 1. For example, a speed of 5
                // passes 0.5 to PlaySound, while -3 passes 0.1.
                float yVelo = golfBall.GetComponent<Rigidbody>().velocity.y;
                if (yVelo <= 0)
                {
                    yVelo = 1;
                }
                
                // loopCount is the matching texture's position, used to pick the clip at the same
                // position in the sound list.
                gameController.GetGameplayAudioManager().PlaySound(gameController.GetGameplayAudioManager().golfBallAudioSource, tcd.GetAudioClip(loopCount), yVelo/10);
            }
            loopCount++;
        }
    }
    
    public void PlayBallCollisionEffect()
    {
        // Get the name of the texture the ball has landed on.
        string currentTextureName = ThisTerrainData.terrainLayers[GetDominantTextureIndexAt(golfBall.transform.position)].diffuseTexture.name;
        // Create a loop counter
        int loopCount = 0; 
        
        foreach (var texture in tcd.GetTextures())
        {
            if (texture.name == currentTextureName)
            {
                if (tcd.GetEffect(loopCount) != null)
                {
                    // The effect is placed at the ball while parented to the ball's parent, then
                    // detached so it stays where the bounce happened. It is destroyed after 3
                    // seconds.
                    var bce = Instantiate(tcd.GetEffect(loopCount));
                    bce.transform.parent = golfBall.transform.parent;
                    bce.transform.position = golfBall.transform.position;
                    bce.transform.parent = null;
                    Destroy(bce, 3);
                }
            }
            loopCount++;
        }
    }

    /// <summary>
    /// Runs once per physics step. IsAboutToHitTerrain is always evaluated, so its bounce update
    /// happens even when ballHit is false.
    /// </summary>
    private IEnumerator TerrainTextureChecker()
    {
        while (true)
        {
            if (IsAboutToHitTerrain())
            {
                if (gameController.GetShotManager().ballHit)
                {
                    terrainTextureIndex = GetDominantTextureIndexAt(golfBall.transform.position);
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }
    
    /// <summary>
    /// Started on ShotStart and stopped on ShotEnd, so drag is added once per physics step.
    /// </summary>
    private IEnumerator TerrainTextureUpdater()
    {
        while (true)
        {
            if (golfBallGrounded)
            {
                if (gameController.GetShotManager().ballHit)
                {
                    UpdateBallDragPhysics();
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Measures the ball's height above the terrain surface beneath it and stores it in ballHeight.
    /// Below 0.25 units it reports true and, once per approach, refreshes terrainTextureIndex and
    /// applies the bounce reduction.
    /// </summary>
    private bool IsAboutToHitTerrain()
    {
        bool isAboutToHitGround = false;
        float terrainHeight = ThisTerrain.SampleHeight(golfBall.transform.position);
        ballHeight = golfBall.transform.position.y - terrainHeight;

        if (ballHeight < 0.25f)
        {
            isAboutToHitGround = true;
            if (hasUpdatedBounce == false)
            {
                terrainTextureIndex = GetDominantTextureIndexAt(golfBall.transform.position);
                UpdateBallBouncePhysics();
                hasUpdatedBounce = true;
            }
        }
        return isAboutToHitGround;
    }

    /// <summary>
    /// Lowers bounciness by the surface's lookup value and floors it at 0. For example, 1.0 with a
    /// lookup of 0.3 becomes 0.7, while a lookup of 1.2 gives 0. Reductions build up over repeated
    /// bounces until ResetBallPhysics restores 1.
    /// </summary>
    public void UpdateBallBouncePhysics()
    {
        if (terrainTextureIndex == -1)
        {
            return;
        }
        // Update the bounciness of the ball.
        string currentTextureName = ThisTerrainData.terrainLayers[terrainTextureIndex].diffuseTexture.name;
        Debug.Log("Texture: " + currentTextureName);
        int loopCount = 0;
        foreach (var texture in tcd.GetTextures())
        {
            if (texture.name == currentTextureName) // if texture
            {
                if (ballPhysicMat.bounciness - tcd.GetBounciness(loopCount) > 0)
                {
                    ballPhysicMat.bounciness -= tcd.GetBounciness(loopCount);
                }
                else
                {
                    ballPhysicMat.bounciness = 0;
                }
            }
            loopCount++;
        }
    }
    
    
    /// <summary>
    /// Adds the surface's drag to the rigidbody on every call, so drag keeps growing while the ball
    /// stays grounded. Starting from 0.4 with a lookup of 0.5 per step, it reaches 10.4 after 20
    /// steps, and the ball is then stopped.
    /// </summary>
    public void UpdateBallDragPhysics()
    {
        // Skips drag for the ball's first hit frames, judged by MoveBall's hitFrame being under
        // 10.
        if (gameController.GetShotManager().GetCurrentBall().GetComponent<MoveBall>().hitFrame < 10)
        {
            return;
        }
        
        if (terrainTextureIndex == -1)
        {
            return;
        }
        // Update the drag of the ball from the texture it is on.
        var currentTextureName = ThisTerrainData.terrainLayers[terrainTextureIndex].diffuseTexture.name;
        var loopCount = 0;
        foreach (var texture in tcd.GetTextures())
        {
            if (texture.name == currentTextureName) // if texture
            {
                ballRigidbody.drag += tcd.GetDrag(loopCount);
            }
            loopCount++;
        }

        // At drag 10 or more, both velocities are zeroed so the ball comes to rest instead of
        // creeping.
        if (ballRigidbody.drag >= 10)
        {
            ballRigidbody.velocity = Vector3.zero;
            ballRigidbody.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Restores drag 0.4 and bounciness 1, and re-arms the once-per-approach bounce update. It is
    /// called at both shot start and shot end.
    /// </summary>
    public void ResetBallPhysics()
    {
        PhysicMaterial ballPhysMat = ((Collider)(golfBall.GetComponent(typeof(Collider)))).material;
        golfBall.GetComponent<Rigidbody>().drag = 0.4f;
        ballPhysMat.bounciness = 1f;

        hasUpdatedBounce = false;
        Debug.Log("Resetting ball physics on shot start and end bounciness now" + ballPhysMat.bounciness);
    }
    
    /// <summary>
    /// The one-second wait delays height checks after the shot begins, so near-ground checks do not
    /// run for the first second of the shot.
    /// </summary>
    private IEnumerator DelayedTerrainCheckerStart()
    {
        yield return new WaitForSeconds(1f);
        ballPhysicsChecker = StartCoroutine(TerrainTextureChecker());
    }

    private void ShotStart()
    {
        ResetBallPhysics();
        StartCoroutine(DelayedTerrainCheckerStart());
        ballDragUpdater = StartCoroutine(TerrainTextureUpdater());
    }
    
    private void ShotEnd()
    {
        if (ballPhysicsChecker != null)
        {
            StopCoroutine(ballPhysicsChecker);
        }
        ballPhysicsChecker = null;
        if (ballDragUpdater != null)
        {
            StopCoroutine(ballDragUpdater);
        }
        ballDragUpdater = null;
        ResetBallPhysics();
    }
    
    /// <summary>
    /// Converts a world position to alphamap cell coordinates and returns the layer with the
    /// highest weight there, or -1 when the cell is outside the cached map.
    /// </summary>
    public int GetDominantTextureIndexAt(Vector3 worldPosition)
    {
        Vector3Int ConvertToAlphamapCoordinates(Vector3 _worldPosition)
        {
            // The offset is taken from the terrain's origin and scaled by the map resolution over
            // the terrain size. For example, with a terrain 1000 units wide and a 512-wide map, a
            // local x of 250 gives cell 128.
            var naff = _worldPosition - transform.position;
            return new Vector3Int(
                Mathf.RoundToInt((naff.x / ThisTerrainData.size.x) * ThisTerrainData.alphamapWidth),
                0,
                Mathf.RoundToInt((naff.z / ThisTerrainData.size.z) * ThisTerrainData.alphamapHeight)
            );
        }
        
        Vector3Int terrainCoords = ConvertToAlphamapCoordinates(worldPosition);

        // x is checked against dimension 1 and z against dimension 0, matching the [z, x, layer]
        // indexing below.
        if (!(CachedTerrainAlphamapData.ContainsIndex(terrainCoords.x, 1)))
            return -1;
        if (!(CachedTerrainAlphamapData.ContainsIndex(terrainCoords.z, 0)))
            return -1;
        
        // Ties keep the lower layer index, because only a strictly greater weight replaces the
        // current maximum.
        int maxIndex = 0;
        float maxAlpha = float.MinValue;
        int numTextures = CachedTerrainAlphamapData.GetLength(2);
        for (int index = 0; index < numTextures; index++)
        {
            float alpha = CachedTerrainAlphamapData[terrainCoords.z, terrainCoords.x, index];
            if (alpha > maxAlpha)
            {
                maxAlpha = alpha;
                maxIndex = index;
            }
        }
        
        return maxIndex;
    
    }
}
