/*
 * Starts a level by resetting the score and starting the task director. The level ends when the
 * director raises OnLevelEndCue, and the active scene is then reloaded after a delay. The restart
 * key reloads the scene at once, guarded by _isRestarting so that repeated presses in one scene do
 * not start more reloads.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager: MonoBehaviour {
    public event Action OnLevelStart;
    public event Action OnLevelEnd;

    [SerializeField] private TaskDirector taskDirector;
    [SerializeField] private ScoreManager scoreManager;

    [Header("Restart")]
    [SerializeField] private bool allowRestartWithBackspace = true;
    [SerializeField] private KeyCode restartKey = KeyCode.Backspace;
    [Space]
    [SerializeField] private float levelEndToSceneRestartTimeSeconds = 2f;

    private bool _isRestarting;

    private void OnEnable()
    {
        if (taskDirector == null)
        {
            Debug.LogError("Missing task director");
            return;
        }

        // This subscription is paired with the removal in OnDisable, so a disabled manager stops
        // reacting to the director.
        taskDirector.OnLevelEndCue += EndLevel;
    }

    private void OnDisable()
    {
        if (taskDirector == null)
        {
            return;
        }

        taskDirector.OnLevelEndCue -= EndLevel;
    }

    private void Update()
    {
        if (!allowRestartWithBackspace)
        {
            return;
        }

        if (Input.GetKeyDown(restartKey))
        {
            // GetKeyDown is true only in the frame the key goes down, so holding the key does not
            // repeat the request.
            RequestRestart(0);
        }
    }

    public void StartLevel()
    {
        scoreManager.ResetScore();
        taskDirector.Begin();

        OnLevelStart?.Invoke();
    }

    private void EndLevel()
    {
        taskDirector.Stop();

        OnLevelEnd?.Invoke();

        // The returned task is not awaited, so EndLevel returns at once and the reload happens
        // later. The default 2 seconds gives Task.Delay(2000).
        RestartScene(levelEndToSceneRestartTimeSeconds);
    }

    private void RequestRestart(float delaySeconds)
    {
        if (_isRestarting)
        {
            return;
        }

        _isRestarting = true;

        RestartScene(0);
    }

    private async Task RestartScene(float seconds)
    {
        // Seconds are converted to whole milliseconds; for example, 0.3 becomes 300. After the
        // delay the code continues through Unity's synchronization context, where the scene API
        // can be used.
        await Task.Delay(Mathf.RoundToInt(1000 * seconds));
        // A reload that came first has destroyed this manager; its pending reload is dropped.
        if (this == null) return;
        
        // The scene is reloaded by the active scene's name, which restarts the current level from
        // scratch.
        string activeSceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(activeSceneName);
    }
}
