/*
 * Moves one racer, steered either by input or by a checkpoint-following AI, and reports deaths and
 * speed-ups through EventManager. Awake subscribes to the game events, and OnDestroy removes the
 * same handlers. Init sets the control mode, colours and per-racer random factors. Each frame
 * outside the ShowScore and Waiting phases, Update decays the boost and checks whether the racer
 * is under the ground. The manual or automatic routine then sets direction, and MovementBase turns
 * it into position and tilt. The collider stays off until StartPlayer, so triggers only fire once
 * the game starts.
 */
using System;
using DG.Tweening;
using UnityEngine;

public enum PlayerControl
{
    Automatic,
    Manual
}

public class Player : MonoBehaviour
{
    private String playerName;
    private Int32 playerScore;

    public PlayerColors playerColor;
    public Sprite iconCountry;

    public PlayerControl playerControl;
    public Animator animator;
    public GameObject addPointPrefab;
    private GameObject addPoint;

    /// <summary>
    /// Set on a fatal trigger so later triggers and the underground check raise no further death;
    /// Respawn and OnInitialize clear it, and while set, manual movement lifts the racer back onto
    /// the ground above it.
    /// </summary>
    private Boolean immortal;
    public LayerMask checkUndergroundLayers;
    /// <summary>
    /// Written by CheckUnderGround and read later in the same frame by MovementManual; hitDown is
    /// only recast when the upward ray hits.
    /// </summary>
    RaycastHit hitUp, hitDown;
    public Transform crownPosition;

    /// <summary>
    /// Only its z component is used, as a forward bias added to the input direction in
    /// MovementManual.
    /// </summary>
    public Vector3 speedDirection;
    public Vector3 addConstantSpeed;
    public Vector3 direction;
    /// <summary>
    /// Boost set by speed-up events and Respawn, reduced by Time.deltaTime each frame while
    /// positive, and scaled by 1/20 in MovementBase.
    /// </summary>
    public Single addSpeed;
    public Vector3 lastDirection;
    private Quaternion rotation;
    /// <summary>
    /// Drawn once in Init: randomSpeed scales automatic racers' movement, randomRotation scales how
    /// fast AI steering turns.
    /// </summary>
    private Single randomSpeed;
    private Single randomRotation;
    public Single rotationPlayer = 1;
    public ParticleSystem smoke;
    /// <summary>
    /// AI state: targetCheckPoint is the checkpoint being approached, lastTarget the one just
    /// passed, kept until the racer is 3 units beyond it.
    /// </summary>
    private CheckPoint targetCheckPoint;
    private CheckPoint lastTarget;
    public Renderer playerRenderer;
    public TrailRenderer feverTrail;


    #region Variables
    /// <summary>
    /// Sums every OnMainPlayerCloseOf amount, whichever player raised it; cleared in OnInitialize.
    /// </summary>
    private UInt64 score;
    private Int32 splineSpawnCounter;


    #endregion

    #region Events

    private void Awake()
    {
        // The events are static, so each subscription must be removed in OnDestroy or the event
        // keeps a reference to the destroyed Player.
        EventManager.OnInitialize += OnInitialize;
        EventManager.OnStartGame += OnStartGame;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnPlayerSpeedUp += OnPlayerSpeedUp;
        EventManager.OnMainPlayerCloseOf += OnMainPlayerCloseOf;

        GetComponent<Collider>().enabled = false;
    }

    private void OnDestroy()
    {
        EventManager.OnInitialize -= OnInitialize;
        EventManager.OnStartGame -= OnStartGame;
        EventManager.OnGameOver -= OnGameOver;
        EventManager.OnPlayerSpeedUp -= OnPlayerSpeedUp;
        EventManager.OnMainPlayerCloseOf -= OnMainPlayerCloseOf;
    }

    /// <summary>
    /// Searches the root and all descendants, inactive ones included, and returns the first
    /// Transform whose name matches exactly, or null when none does.
    /// </summary>
    public GameObject GetGameObjectByName(GameObject go, String findName)
    {
        GameObject go2 = null;

        Transform[] transforms = go.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name == findName)
            {
                go2 = transforms[i].gameObject;
                break;
            }
        }

        return go2;
    }

    private void Start()
    {
        OnInitialize();
    }

    private void OnDisable()
    {
    }

    private void OnInitialize()
    {
        GetComponent<Collider>().enabled = false;

        addSpeed = 0;

        targetCheckPoint = null;
        lastTarget = null;
        immortal = false;

        score = 0;

        // Maps the setting index to a speed multiplier: 0→1, 1→0.5, 2→1.5, 3→2, and any other
        // value falls back to 1.
        switch (Constants.force_selectSpeed)
        {
            case 0:
                forceSpeed = 1;
                break;
            case 1:
                forceSpeed = 0.5f;
                break;
            case 2:
                forceSpeed = 1.5f;
                break;
            case 3:
                forceSpeed = 2;
                break;
            default:
                forceSpeed = 1;
                break;
        }

        // SetActive is called straight on the search result, so the hierarchy must contain a child
        // with exactly this name.
        GetGameObjectByName(gameObject, "Smoke First").SetActive(false);
    }

    private void OnStartGame()
    {
        StartPlayer();
    }

    public void StartPlayer()
    {
        animator.SetBool("waiting", false);
        GetComponent<Collider>().enabled = true;
    }

    public void SetPlayerName(String _name)
    {
        playerName = _name;
    }

    public String GetPlayerName()
    {
        return playerName;
    }

    public void SetPlayerScore(Int32 _score)
    {
        playerScore = _score;
    }

    public Int32 GetPlayerScore()
    {
        return playerScore;
    }

    /// <summary>
    /// Every Player receives the event, but only the one passed in takes the Acceleration force,
    /// replacing any boost it still had rather than adding to it.
    /// </summary>
    private void OnPlayerSpeedUp(Player _player)
    {
        if (_player == this)
        {
            addSpeed = IncrementalManager.Instance.GetIncrementalForce(IncrementalItem.Acceleration);
        }
    }

    private void OnMainPlayerCloseOf(Vector3 _pos, UInt64 _score)
    {
        score += _score;
    }

    private void OnGameOver()
    {
    }

    #endregion

    #region Initialization

    public void Init(PlayerControl _playerControl, PlayerColors _playerColor)
    {
        playerControl = _playerControl;
        playerColor = _playerColor;

        SetColors();

        // A zero trail time keeps the fever trail from drawing any length.
        feverTrail.time = 0;

        // Both bounds are inclusive for floats: automatic racers run at 90–100% speed and turn at
        // 70–130% of the base rate.
        randomSpeed = UnityEngine.Random.Range(0.9f, 1);
        randomRotation = UnityEngine.Random.Range(0.7f, 1.3f);

        if (_playerControl == PlayerControl.Manual)
        {
            // Only manual players get an addPoint instance; MovementBase moves it to the player's
            // position every frame.
            addPoint = Instantiate(addPointPrefab);
        }
    }

    /// <summary>
    /// Needs at least six materials; indices 0 and 3 keep their colours, and color3 goes to both 4
    /// and 5.
    /// </summary>
    private void SetColors()
    {
        playerRenderer.materials[1].color = playerColor.color1;
        playerRenderer.materials[2].color = playerColor.color2;
        playerRenderer.materials[4].color = playerColor.color3;
        playerRenderer.materials[5].color = playerColor.color3;
    }

    #endregion

    public void Reset()
    {
        animator.SetBool("waiting", true);
    }

    #region Controls

    private void Update()
    {
        if (GameManager.gamePhase == GamePhase.ShowScore || GameManager.gamePhase == GamePhase.Waiting)
        {
            return;
        }
        // Captured before steering changes direction, so MovementBase can tilt by this frame's
        // change.
        lastDirection = direction;

        // A boost of 2 runs out after about 2 seconds of play.
        if (addSpeed > 0)
        {
            addSpeed -= Time.deltaTime;
        }

        CheckUnderGround();

        if (playerControl == PlayerControl.Manual)
        {
            MovementManual();
        }
        else
        {
            MovementAutomatic();
        }

        MovementBase();
    }


    /// <summary>
    /// A hit straight up with no hit straight down, both within 1000 units on the ground layers,
    /// means the racer is beneath the surface.
    /// </summary>
    private void CheckUnderGround()
    {
        // Movimiento si bajo el suelo!
        if (Physics.Raycast(transform.position, Vector3.up, out hitUp, 1000, checkUndergroundLayers))
        {
            if (!Physics.Raycast(transform.position, Vector3.down, out hitDown, 1000, checkUndergroundLayers))
            {
                if (!immortal)
                    EventManager.OnPlayerDead.Invoke(this);
            }
        }
    }

    private void MovementManual()
    {
        // While immortal and below the ground, the racer snaps to 1 unit above the surface hit
        // overhead, and input is forced up and forward to about (0, 0.196, 0.981).
        if (immortal && hitUp.collider != null && hitDown.collider == null)
        {
            var pos = transform.position;
            pos.y = hitUp.point.y + 1;
            transform.position = pos;

            InputManager.Instance.SetDirection(new Vector3(0, 0.2f, 1).normalized);
        }


        // For example, input (1,0,0) with speedDirection.z 1 gives (0.707, 0, 0.707).
        direction = (InputManager.Instance.GetDirection() + Vector3.forward * speedDirection.z).normalized;
    }

    private void MovementAutomatic()
    {
        if (targetCheckPoint == null)
        {
            targetCheckPoint = AIPlayer.GetTarget(transform.position);
        }
        else if (targetCheckPoint.transform.position.z < transform.position.z)
        {
            lastTarget = targetCheckPoint;
            targetCheckPoint = null;
        }


        var rotationSpeed = 3;

        // Just after a checkpoint, the racer straightens toward forward until it is 3 units past
        // it, looking 20 units ahead for obstacles.
        if (lastTarget)
        {
            if (transform.position.z < lastTarget.transform.position.z + 3)
            {
                direction = Vector3.Lerp(direction, Vector3.forward, Time.deltaTime * rotationSpeed * randomRotation);
            }
            else
            {
                lastTarget = null;
            }

            AICheckCollisions(20);
        }
        else if (targetCheckPoint)
        {
            // Until the racer is within 3 units in z, it aims at a point 3 units before the
            // checkpoint, then at the checkpoint itself; a checkpoint at z 50 seen from z 40 is
            // approached via z 47.
            var rounding = 3;
            // Mantener la posición hasta que el personaje haya pasado la fase de redondeo!!!!!

            if (transform.position.z < targetCheckPoint.transform.position.z - rounding)
            {
                direction = Vector3.Lerp(direction, (targetCheckPoint.transform.position - Vector3.forward * rounding - transform.position).normalized, Time.deltaTime * rotationSpeed * randomRotation);
            }
            else
            {
                direction = Vector3.Lerp(direction, (targetCheckPoint.transform.position - transform.position).normalized, Time.deltaTime * rotationSpeed * randomRotation);
            } 

            // The obstacle look-ahead is the distance to the checkpoint, capped at 30.
            AICheckCollisions(Mathf.Clamp(Vector3.Distance(transform.position, targetCheckPoint.transform.position), 0, 30));
        }
        else
        {
            // With no target it straightens faster (factor 4) and looks 50 units ahead.
            direction = Vector3.Lerp(direction, Vector3.forward, Time.deltaTime * 4 * randomRotation);
            AICheckCollisions(50);
        }
    }

    /// <summary>
    /// If the current heading hits ground within _distance, it steers toward the left diagonal,
    /// else the right one, else forward-up, taking the first that is clear. With gap 0.8 the left
    /// diagonal is about (−0.625, 0, 0.781), and at 60 fps each frame moves about a sixth of the
    /// way.
    /// </summary>
    private void AICheckCollisions(Single _distance)
    {
        var gap = .8f;
        var lerpGap = 1;
        var lerpFactor = 10;

        // Editor-only unit rays showing the heading and the three escape directions.
        Debug.DrawRay(transform.position, direction, Color.black);
        Debug.DrawRay(transform.position, (Vector3.forward + Vector3.left * gap).normalized, Color.yellow);
        Debug.DrawRay(transform.position, (Vector3.forward + Vector3.right * gap).normalized, Color.red);
        Debug.DrawRay(transform.position, (Vector3.forward + Vector3.up).normalized, Color.blue);

        if (Physics.Raycast(transform.position, direction, _distance, checkUndergroundLayers))
        {
            if (!Physics.Raycast(transform.position, (Vector3.forward + Vector3.left * gap).normalized, _distance, checkUndergroundLayers))
            {
                direction = Vector3.Lerp(direction, (Vector3.forward + Vector3.left * gap * lerpGap).normalized, Time.deltaTime * lerpFactor);
            }
            else if (!Physics.Raycast(transform.position, (Vector3.forward + Vector3.right * gap).normalized, _distance, checkUndergroundLayers))
            {
                direction = Vector3.Lerp(direction, (Vector3.forward + Vector3.right * gap * lerpGap).normalized, Time.deltaTime * lerpFactor);
            }
            else
            {
                direction = Vector3.Lerp(direction, (Vector3.forward + Vector3.up).normalized, Time.deltaTime * lerpFactor);
            }
        }
    }

    private void MovementBase()
    {
        Vector3 diff = lastDirection - direction;

        Vector3 pos = transform.position;

        // The local shadows the field: the MaxSpeed incremental force times the setting multiplier
        // chosen in OnInitialize.
        var forceSpeed = IncrementalManager.Instance.GetIncrementalForce(IncrementalItem.MaxSpeed) * this.forceSpeed;
        // Automatic racers gain 0.1% per unit of force: a force of 20 adds 2%.
        var extraForce = playerControl == PlayerControl.Manual ? 0 : forceSpeed * .001f;
        var randomSpeed = playerControl == PlayerControl.Manual ? 1 : this.randomSpeed;

        forceSpeed = Constants.force_alwaysFirst && playerControl != PlayerControl.Manual ? forceSpeed / 1.3f : forceSpeed;

        // Forward speed is a fixed 0.7 whatever direction.z is. For example, a manual racer facing
        // forward with force 20, no boost and a 0.02 s frame moves 0.7·20/2·0.02 = 0.14 in z.
        pos += new Vector3(direction.x, direction.y, 0.7f) * forceSpeed / 2f * Time.deltaTime * (1 + addSpeed / 20 + extraForce) * randomSpeed;


        // Only x is bounded, to ±150; y and z are left free.
        pos.x = Mathf.Clamp(pos.x, -150, 150);

        transform.position = pos;

        // Rotacion
        animator.SetFloat("xSpeed", direction.x);

        // Remaps the heading change to Euler angles: pitch from the y change less a tenth of
        // direction.y, yaw from the z change, roll from the x change.
        diff = new Vector3(diff.y - direction.y / 10, diff.z, diff.x);

        rotation = Quaternion.Euler(diff * rotationPlayer);

        if (addPoint)
        {
            addPoint.transform.position = transform.position;
        }

        // Eases toward the target tilt each frame instead of snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 
            Time.deltaTime * 15);
    }

    #endregion

    #region Collisions

    /// <summary>
    /// Checks run in order: the game must be playing, other players are ignored, an immortal racer
    /// ignores everything, and checkpoints only grant a speed-up. After those, the invincibility
    /// setting skips death.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (GameManager.gamePhase != GamePhase.Playing)
        {
            return;
        }

        if (other.GetComponent<Player>())
            return;

        if (immortal)
            return;

        if (other.tag == "Checkpoint")
        {
            EventManager.OnPlayerSpeedUp.Invoke(this);

            return;
        }

        if (Constants.force_invinsible)
        {
            return;
        }

        // Set before the event so that triggers entered while the death is handled are ignored
        // until Respawn.
        immortal = true;
        EventManager.OnPlayerDead.Invoke(this);
    }

    #endregion


    #region Respawn

    public void Respawn(Vector3 _position, Vector3 _direction)
    {
        transform.position = _position;
        direction = _direction;

        // The empty sequence completes after 0.01 s, clearing the waiting animation a moment after
        // the teleport.
        DOTween.Sequence().SetDelay(0.01f).OnComplete(() => { animator.SetBool("waiting", false);  });

        EventManager.OnPlayerSpeedUp.Invoke(this);

        // Set after the invoke, whose own handler sets addSpeed to the plain Acceleration value.
        addSpeed = IncrementalManager.Instance.GetIncrementalForce(IncrementalItem.Acceleration) * 1.2f;

        // Cleared so that MovementAutomatic picks a fresh checkpoint from the new position.
        targetCheckPoint = null;
        lastTarget = null;
        immortal = false;
    }

    #endregion

    /// <summary>
    /// The speed multiplier chosen in OnInitialize.
    /// </summary>
    private Single forceSpeed;
    public Vector3 GetDirection()
    {
        return direction;
    }

    public UInt64 GetScore()
    {
        return score;
    }

    public Vector3 GetCrownPosition()
    {
        return crownPosition.position;
    }
}
