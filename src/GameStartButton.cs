/*
 * Shows a start prompt and, while it is visible, starts the level when Return is pressed. Init
 * must be called with a LevelManager before anything works; it subscribes to the level start and
 * end events so the prompt hides when a level begins and comes back when it ends.
 */
using UnityEngine;

public class GameStartButton : MonoBehaviour
{
    [SerializeField] private GameObject startPrompt;

    private LevelManager levelManager;

    /// <summary>
    /// Set only by ShowPrompt, so it matches the prompt's active state; if Init returns early it
    /// stays false, which keeps Update from ever calling the unset levelManager.
    /// </summary>
    private bool canStart;

    public void Init(LevelManager levelManager)
    {
        if (levelManager == null)
        {
            Debug.LogError("GameStartButton requires a LevelManager");
            return;
        }

        if (startPrompt == null)
        {
            Debug.LogError("GameStartButton is missing startPrompt reference.");
            return;
        }

        this.levelManager = levelManager;


        levelManager.OnLevelStart += OnLevelStart;
        levelManager.OnLevelEnd += OnLevelEnd;

        ShowPrompt(true);
    }

    private void Update()
    {
        if (!canStart) return;

        if (Input.GetKeyDown(KeyCode.Return))
        {
            StartGame();
        }
    }

    private void OnLevelStart()
    {
        ShowPrompt(false);
    }

    private void OnLevelEnd()
    {
        ShowPrompt(true);
    }

    private void StartGame()
    {
        levelManager.StartLevel();
        // Hides the prompt at once; if StartLevel also raises OnLevelStart, the second
        // ShowPrompt(false) changes nothing.
        ShowPrompt(false);
    }

    private void ShowPrompt(bool show)
    {
        startPrompt.SetActive(show);
        canStart = show;
    }

    private void OnDisable()
    {
        if (levelManager != null)
        {
            levelManager.OnLevelStart -= OnLevelStart;
            levelManager.OnLevelEnd -= OnLevelEnd;
        }
    }
}
