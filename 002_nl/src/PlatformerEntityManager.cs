/*
 * Drives the player character on top of the shared platformer entity base. It caps speed, detects
 * being crushed or touching enemies, places a shadow on the terrain along the gravity direction,
 * picks animation states and plays the death sequence. Enemy and Chaser triggers only set isDying,
 * and LateUpdate then calls Die while the GameController is not finished. Die pauses the game,
 * disables physics and flipping, and tweens the player away. It then either restarts a test level
 * after a delay or shows the game-over panel before reloading. Shadow visibility and animation
 * state are mirrored onto the children of up to two FakeWarpPlayers objects.
 */
using UnityEngine;
using System.Collections;
using nl.SOLLETIX.UI;
using System;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.Utils.Enums;
using nl.SOLLETIX.Managers;

[RequireComponent(typeof(Walk))]
[RequireComponent(typeof(BoxCollider2D), typeof(nl.SOLLETIX.FlippedOut.Game.Flip))]

public class PlatformerEntityManager : AbstractPlatformerEntity
{
    /// <summary>
    /// Speeds above this are eased toward the cap in FixedUpdate rather than clamped in one step.
    /// </summary>
    [SerializeField] float MaxSpeed = 20;
    [SerializeField] private GameObject PlayerShadow;
    public GameObject Shadow
    {
        get { return PlayerShadow; }
    }

    /// <summary>
    /// Two slots are created in Awake and null slots are skipped. In each object, child 1 mirrors
    /// the shadow and both children 0 and 1 receive the animation state when active.
    /// </summary>
    public GameObject[] FakeWarpPlayers { get; set; }
    /// <summary>
    /// When false, Enemy and Chaser triggers cannot start a death; Die clears it and Reset and Init
    /// set it again.
    /// </summary>
    public bool CheckForEnemyCollisions { get; set; }

    Walk walkBehaviour;

    Animator animator;
    SpriteRenderer spriteRenderer;
    nl.SOLLETIX.FlippedOut.Game.Flip flip;

    [Header("Crush Collision")]
    [SerializeField]
    private float crushingCheckSize;
    [SerializeField]
    private LayerMask[] crushLayers;

    Vector3 positionToCheck;

    private nl.SOLLETIX.FlippedOut.LevelObjects.Grid grid { get { return nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.LevelGrid; } }

    /// <summary>
    /// Set by enemy triggers and consumed in LateUpdate, which either calls Die or drops it once
    /// the level is finished.
    /// </summary>
    bool isDying;

    protected override void Awake()
    {
        base.Awake();

        walkBehaviour = GetComponent<Walk>();
        animator = GetComponentInChildren<Animator>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        flip = GetComponent<nl.SOLLETIX.FlippedOut.Game.Flip>();

        // Allocated here so that Update and ChangeAnimationState can index both slots from the
        // first frame.
        FakeWarpPlayers = new GameObject[2];
    }

    //INITIALIZING

    void Start()
    {
        Init();
    }

    void Update()
    {
        // The shadow is only updated while flipping is enabled; Die turns flipping off and Reset
        // turns it back on.
        if (flip.enabled)
            SetShadow();
    }

    void FixedUpdate()
    {
        if (body2D.simulated)
        {
            if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance)
            {
                foreach (var layer in crushLayers)
                {
                    // Overlapping any crush layer kills the player unless LeanTween is animating
                    // the first child. The break stops a second Die in the same step.
                    if (Physics2D.OverlapCircle(transform.position, crushingCheckSize, layer) && !LeanTween.isTweening(transform.GetChild(0).gameObject))
                    {
                        Die();
                        break;
                    }
                }
            }
        }
        // Lerp with t = 0.5 removes half the excess each step. For example, speed 30 with cap 20
        // becomes 25, then 22.5.
        if (body2D.velocity.magnitude > MaxSpeed)
        {
            body2D.velocity = Vector2.Lerp(body2D.velocity, Vector2.ClampMagnitude(body2D.velocity, MaxSpeed), .5f);
        }
    }

    void LateUpdate()
    {
        // A pending death only resolves here; if the GameController reports IsFinished, it is
        // dropped instead.
        if (isDying)
        {
            if (!nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.IsFinished)
                Die();
            else
                isDying = false;
        }
        CheckAnimationState();
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // OnTriggerStay2D fires every physics step while overlapping, so isDying can be set
        // repeatedly until Die clears CheckForEnemyCollisions.
        if (col.tag.Equals("Enemy") || col.tag.Equals("Chaser"))
        {
            if (CheckForEnemyCollisions)
            {
                if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance)
                {
                    if (!nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.IsFinished)
                        isDying = true;
                }
            }
        }
    }

    /// <summary>
    /// Undoes what Die changed. It re-enables collisions, physics, flipping and the sprite, clears
    /// velocity, and restores scale and white colour instantly with zero-duration tweens. It also
    /// resets chasing enemies and realigns the shadow's x with the player.
    /// </summary>
    public void Reset()
    {
        CheckForEnemyCollisions = true;
        // The on-screen movement control, when present, is moved back to the screen centre.
        if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<GameUIController>.Instance.GetPlayerMovement() != null)
            nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<GameUIController>.Instance.GetPlayerMovement().position = new Vector3(Screen.width / 2, Screen.height / 2);
        body2D.simulated = true;
        flip.enabled = true;
        body2D.velocity = Vector2.zero;
        spriteRenderer.enabled = true;
        LeanTween.scale(gameObject, Vector3.one, 0);
        LeanTween.color(gameObject, Color.white, 0);

        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.ResetChasingEnemies();
        transform.localScale = new Vector3(1, 1, 1);
        PlayerShadow.transform.position = new Vector3(transform.position.x, PlayerShadow.transform.position.y, PlayerShadow.transform.position.z);
    }

    public void SetInput(Buttons button, bool value)
    {
        inputState.SetButtonValue(button, value);
    }

    /// <summary>
    /// Reset runs first so the spawn position and flip state are applied to a restored player.
    /// </summary>
    internal void LoadState(Vector2 spawnPos, bool spawnUpsideDown)
    {
        Reset();
        transform.position = spawnPos;
        flip.SetFlipped(spawnUpsideDown);
    }

    /// <summary>
    /// Called from Start. It connects to the UI, then continues only if a GameController exists and
    /// ReadyToStart is set. In that case it attaches or reuses a Warp bound to the level grid and
    /// inverts gravity for upside-down spawns.
    /// </summary>
    private void Init()
    {
        CheckForEnemyCollisions = true;
        ToggleScripts(true);

        if (GameUIController.Instance != null)
        {
            GameUIController.Instance.ConnectPlayerController(this);
        }

        if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance != null)
        {
            if (!nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.ReadyToStart)
                return;
            
            if (GetComponent<nl.SOLLETIX.FlippedOut.LevelObjects.Warp>() == null)
                gameObject.AddComponent<nl.SOLLETIX.FlippedOut.LevelObjects.Warp>().SetGrid(nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.LevelGrid);
            else
                GetComponent<nl.SOLLETIX.FlippedOut.LevelObjects.Warp>().SetGrid(nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.LevelGrid);

            if (IsUpsideDown)
            {
                body2D.gravityScale *= -1;
                collisionState.Flip();
            }
        }
    }

    /// <summary>
    /// Hides the shadow while no GameController exists or it is not ReadyToStart. Otherwise the
    /// shadow is placed one tile past the last terrain block found along the ray.
    /// </summary>
    private void SetShadow()
    {
        if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance == null)
        {
            if (PlayerShadow.activeSelf)
                SetShadowActive(false);
        }
        else if (!nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.ReadyToStart)
        {
            if (PlayerShadow.activeSelf)
                SetShadowActive(false);
        }
        else
        {
            // Same direction RaycastShadow casts in, used below to offset the shadow one tile
            // further along the ray.
            Vector2 directionHit = IsUpsideDown ? Vector2.up : Vector2.down;
            RaycastHit2D hit = RaycastShadow(transform.position);

            // lastBlock holds the last Terrain or PhysicsMover hit while the ray steps through stacked
            // blocks.
            Collider2D lastBlock = new Collider2D();
            // Each Terrain or PhysicsMover hit restarts the ray from that block's position,
            // walking through a stack of blocks. A NoGoBlock hides the shadow and returns, and any
            // other tag ends the walk.
            while (hit.collider != null)
            {
                if (hit.collider.tag == "NoGoBlock")
                {
                    if (PlayerShadow.activeSelf)
                        SetShadowActive(false);
                    return;
                }
                else if (hit.collider.tag == "Terrain" || hit.collider.tag == "PhysicsMover")
                {
                    lastBlock = hit.collider;
                    Vector3 newPos = hit.collider.transform.position;
                    hit = RaycastShadow(newPos);
                }
                else
                    break;
            }
            

            // The shadow takes the last block's y and moves one tile along the ray. For example, a
            // block at y 3 with tile size 1 puts the shadow at y 2 when not upside down.
            if (lastBlock != null)
            {
                Vector3 newPos = PlayerShadow.transform.position;
                newPos.y = lastBlock.transform.position.y;
                PlayerShadow.transform.position = newPos + new Vector3(directionHit.x, directionHit.y, 0) * grid.TileSize;

                // Re-shown when the player's shadow or either fake warp copy's shadow child is
                // currently hidden.
                if (!PlayerShadow.activeSelf || (FakeWarpPlayers[0] != null && !FakeWarpPlayers[0].transform.GetChild(1).gameObject.activeSelf) || (FakeWarpPlayers[1] != null && !FakeWarpPlayers[1].transform.GetChild(1).gameObject.activeSelf))
                {
                    SetShadowActive(true);
                }
            }
            else
            {
                // Hidden only while moving vertically in the air, or when the shadow's parent is
                // more than one unit from both world y-limits.
                if (PlayerShadow.activeSelf || (FakeWarpPlayers[0] != null && FakeWarpPlayers[0].transform.GetChild(1).gameObject.activeSelf) || (FakeWarpPlayers[1] != null && FakeWarpPlayers[1].transform.GetChild(1).gameObject.activeSelf))
                {
                    Vector3 shadowPos = PlayerShadow.transform.parent.position;
                    if ((inputState.AbsVelocity.y > 0.05f && !collisionState.Standing) || (Mathf.Abs(shadowPos.y - grid.WorldLimitMinY) > 1 && Mathf.Abs(shadowPos.y - grid.WorldLimitMaxY) > 1))
                    {
                        SetShadowActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts one tile along gravity against the Terrain layer. Near a grid edge, the origin moves
    /// beyond the opposite edge and the length doubles. For example, upside down at y &gt;= Height
    /// - 1, it starts at y -2 and casts two tiles up.
    /// </summary>
    private RaycastHit2D RaycastShadow(Vector3 position)
    {
        Vector2 directionHit = IsUpsideDown ? Vector2.up : Vector2.down;
        float raycastLength = grid.TileSize;

        if (position.y >= grid.Height - 1)
        {
            if (IsUpsideDown)
            {
                position.y = -2;
                raycastLength *= 2;
            }
        }
        else if (position.y <= 0)
        {
            if (!IsUpsideDown)
            {
                position.y = grid.Height + 1;
                raycastLength *= 2;
            }
        }

        return Physics2D.Raycast(position, directionHit, raycastLength, LayerMask.GetMask(new string[1] { "Terrain" }));
    }

    private void CheckAnimationState()
    {
        // Checks run in order and later matches overwrite earlier ones, so jump beats walk, walk
        // beats stand, and a paused game forces stand last.
        if (collisionState.Standing)
            ChangeAnimationState(0); // STAND
        if (walkBehaviour.left || walkBehaviour.right)
            ChangeAnimationState(1); // WALK
        if (inputState.AbsVelocity.y > .05f && !collisionState.Standing)
            ChangeAnimationState(2); // JUMP
        if (!collisionState.Standing && collisionState.OnWall)
            ChangeAnimationState(2); // JUMP
        if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance && nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Paused)
            ChangeAnimationState(0); // STAND

        LogExtensions.Log(LoggingLevel.Trace, "Set AnimState to: " + animator.GetInteger("AnimState"), debugger.LoggingLevel, null, true);
    }

    /// <summary>
    /// Writes the state to the player animator, to the shadow if active, and to each active child 0
    /// and 1 of the non-null fake warp players.
    /// </summary>
    private void ChangeAnimationState(int value)
    {
        animator.SetInteger("AnimState", value);
        if (PlayerShadow.activeSelf)
            Shadow.GetComponent<Animator>().SetInteger("AnimState", value);

        if (FakeWarpPlayers[0] != null)
        {
            if (FakeWarpPlayers[0].transform.GetChild(0).gameObject.activeSelf)
                FakeWarpPlayers[0].transform.GetChild(0).GetComponent<Animator>().SetInteger("AnimState", value);

            if (FakeWarpPlayers[0].transform.GetChild(1).gameObject.activeSelf)
                FakeWarpPlayers[0].transform.GetChild(1).GetComponent<Animator>().SetInteger("AnimState", value);
        }
        if (FakeWarpPlayers[1] != null)
        {
            if (FakeWarpPlayers[1].transform.GetChild(0).gameObject.activeSelf)
                FakeWarpPlayers[1].transform.GetChild(0).GetComponent<Animator>().SetInteger("AnimState", value);

            if (FakeWarpPlayers[1].transform.GetChild(1).gameObject.activeSelf)
                FakeWarpPlayers[1].transform.GetChild(1).GetComponent<Animator>().SetInteger("AnimState", value);
        }
    }

    /// <summary>
    /// Unpauses and reloads the level, then sets the timer to the checkpoint time when one is
    /// recorded, otherwise to zero.
    /// </summary>
    private IEnumerator ResetAfterDelay(float time)
    {
        yield return new WaitForSeconds(time);
        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Paused = false;
        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.LoadLevel(false);
        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Time = TimeSpan.Zero;
        if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.checkPointTime != TimeSpan.Zero)
            nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Time = nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.checkPointTime;
    }

    /// <summary>
    /// Showing activates each shadow before its Appear animation. Hiding calls Disappear and then
    /// deactivates it immediately. Both cover the player's shadow and child 1 of each non-null fake
    /// warp player.
    /// </summary>
    private void SetShadowActive(bool active)
    {
        if (active)
        {
            PlayerShadow.SetActive(true);
            CustomAnimations.Appear(PlayerShadow);
            if (FakeWarpPlayers[0] != null)
            {
                FakeWarpPlayers[0].transform.GetChild(1).gameObject.SetActive(true);
                CustomAnimations.Appear(FakeWarpPlayers[0].transform.GetChild(1).gameObject);
            }
            if (FakeWarpPlayers[1] != null)
            {
                FakeWarpPlayers[1].transform.GetChild(1).gameObject.SetActive(true);
                CustomAnimations.Appear(FakeWarpPlayers[1].transform.GetChild(1).gameObject);
            }
        }
        else
        {
            CustomAnimations.Disappear(PlayerShadow);
            PlayerShadow.SetActive(false);
            if (FakeWarpPlayers[0] != null)
            {
                CustomAnimations.Disappear(FakeWarpPlayers[0].transform.GetChild(1).gameObject);
                FakeWarpPlayers[0].transform.GetChild(1).gameObject.SetActive(false);
            }
            if (FakeWarpPlayers[1] != null)
            {
                CustomAnimations.Disappear(FakeWarpPlayers[1].transform.GetChild(1).gameObject);
                FakeWarpPlayers[1].transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    private void Die()
    {
        // Releases the first six Buttons values so no input stays held through the death sequence.
        for (int i = 0; i < 6; i++)
        {
            SetInput((Buttons)i, false);
        }
        // Paused stays set through the tweens, so unless it is changed meanwhile, the non-test
        // branch below calls ActionContinue.
        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Paused = true;
        isDying = false;
        body2D.simulated = false;
        flip.enabled = false;
        SetShadowActive(false);
        CheckForEnemyCollisions = false;

        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<AudioManager>.Instance.PlayOneShotDeath();

        // The sequence darkens the player over 0.2 s, tilts it -10 degrees and ping-pong rotates
        // it. It then scales up by 1.5, hides the sprite and branches on the level type.
        LeanTween.color(gameObject, Color.black, 0.2f);
        transform.Rotate(new Vector3(0, 0, -10));
        LeanTween.rotate(gameObject, new Vector3(0, 0, 20), 0.05f).setLoopPingPong(3).setOnComplete(() =>
        {
            LeanTween.scale(gameObject, transform.localScale * 1.5f, 0.1f).setOnComplete(() =>
            {

                spriteRenderer.enabled = false;

                // Test levels restart after 0.7 s; normal levels show and push the game-over
                // panel, then restart after 1.2 s.
                if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.IsTestLevel)
                {
                    StartCoroutine(ResetAfterDelay(0.7f));
                    AnalyticsManager.LogScreenChange("Game Play", "Level_Editor");
                }
                else
                {
                    nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.pn_GameOver.SetActive(true);

                    if (nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.Paused)
                        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.UI.GameUIController>.Instance.ActionContinue();

                    nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<nl.SOLLETIX.FlippedOut.Game.GameController>.Instance.pn_GameOver.GetComponent<StackElement>().ActionPush();
                    AnalyticsManager.LogScreenChange("Game Play", "Main_Scene");
                    StartCoroutine(ResetAfterDelay(1.2f));
                }
            });
            // Quaternion (0,0,1,0) is a 180-degree turn about z, so an upside-down player ends
            // inverted; otherwise the rotation is reset to identity.
            transform.rotation = new Quaternion(0, 0, IsUpsideDown ? 1 : 0, IsUpsideDown ? 0 : 1);
        });
    }
}
