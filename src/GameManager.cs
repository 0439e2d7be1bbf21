using UnityEngine;

/// <summary>
/// Runs the round: gives the players their control and colours, then moves the phase from Waiting
/// to Playing, and to ShowScore when the steered player dies.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public static GamePhase gamePhase;

    /// <summary>
    /// The first player is steered by the pointer, the rest by the AI; each takes the colours at
    /// its index.
    /// </summary>
    public Player[] players;
    public PlayerColors[] playerColors;
    public GameObject touchUI;

    void Awake()
    {
        Instance = this;

        EventManager.OnPlayerDead += OnPlayerDead;
    }

    private void OnDestroy()
    {
        EventManager.OnPlayerDead -= OnPlayerDead;
    }

    void Start()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].Init(i == 0 ? PlayerControl.Manual : PlayerControl.Automatic, playerColors[i]);
        }

        Initialize();
    }

    /// <summary>
    /// Also what the retry button calls.
    /// </summary>
    public void Initialize()
    {
        gamePhase = GamePhase.Waiting;
        EventManager.OnInitialize?.Invoke();
    }

    /// <summary>
    /// What the tap-to-play button calls.
    /// </summary>
    public void StartGame()
    {
        gamePhase = GamePhase.Playing;
        EventManager.OnStartGame?.Invoke();
    }

    public static void ShowTouchUI()
    {
        Instance.touchUI.SetActive(true);
    }

    void OnPlayerDead(Player _player)
    {
        if (_player.playerControl != PlayerControl.Manual)
        {
            return;
        }

        gamePhase = GamePhase.ShowScore;
        EventManager.OnGameOver?.Invoke();
    }
}
