/*
 * Plays the curtain's Open and Close animator triggers in response to the level manager's start
 * and end events.
 */
using UnityEngine;

public class CurtainController : MonoBehaviour
{
    [SerializeField] private LevelManager levelManager;
    [SerializeField] private Animator curtainController;
    
    /// <summary>
    /// Trigger names are hashed once and shared by all instances, avoiding string lookups on every
    /// call.
    /// </summary>
    private static readonly int TriggerOpen = Animator.StringToHash("Open");
    private static readonly int TriggerClose = Animator.StringToHash("Close");
    
    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler pairs matched across
        // enable cycles. With no level manager assigned, the curtain never reacts.
        if (levelManager != null)
        {
            levelManager.OnLevelStart += Open;
            levelManager.OnLevelEnd += Close;
        }
    }

    private void OnDisable()
    {
        if (levelManager != null)
        {
            levelManager.OnLevelStart -= Open;
            levelManager.OnLevelEnd -= Close;
        }
    }
    
    private void Open()
    {
        // Without an animator assigned, the event is ignored rather than throwing.
        if (curtainController == null)
        {
            return;
        }
        curtainController.SetTrigger(TriggerOpen);
    }

    private void Close()
    {
        if (curtainController == null)
        {
            return;
        }
        curtainController.SetTrigger(TriggerClose);
    }
}
