/*
 * Collects input from an InputReader into a FrameInput snapshot that other code reads through the
 * property. Reader events raise one-frame flags. Update copies the held move direction. LateUpdate
 * clears every flag so each press shows for one frame only.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    [SerializeField] private InputReader m_InputReader;
    
    public FrameInput FrameInput => m_FrameInput;
    
    private FrameInput m_FrameInput;
    
    private void Start()
    {
        // Subscriptions last from Start until OnDestroy, so they stay active while the component
        // is disabled. Player actions are enabled only after the handlers are attached.
        m_InputReader.MoveStarted += OnMoveStarted;
        m_InputReader.MoveEnded += OnMoveEnded;
        m_InputReader.ActionPressed += OnActionPressed;
        m_InputReader.ActionReleased += OnActionReleased;
        m_InputReader.PushPressed += OnPushPressed;
        m_InputReader.EnablePlayerActions();
    }
    
    private void Update()
    {
        // Direction is a continuous value, so it is refreshed each frame instead of being set by
        // events.
        m_FrameInput.Direction = m_InputReader.Direction;
    }

    private void LateUpdate()
    {
        // Runs after all Update calls, so scripts reading FrameInput in Update see a flag raised
        // before that frame's Update, and it is gone by the next frame.
        m_FrameInput.ActionPressed = false;
        m_FrameInput.ActionReleased = false;
        m_FrameInput.PushPressed = false;
        m_FrameInput.MoveStarted = false;
        m_FrameInput.MoveEnded = false;
    }
    
    private void OnActionPressed()
    {
        m_FrameInput.ActionPressed = true;
    }

    private void OnActionReleased()
    {
        m_FrameInput.ActionReleased = true;
    }

    private void OnMoveStarted()
    {
        m_FrameInput.MoveStarted = true;
    }

    private void OnMoveEnded()
    {
        m_FrameInput.MoveEnded = true;
    }

    private void OnPushPressed()
    {
        m_FrameInput.PushPressed = true;
    }
    
    private void UnregisterActions()
    {
        // Mirrors each subscription in Start, so no handler stays attached to the reader after
        // this object is destroyed.
        m_InputReader.MoveStarted -= OnMoveStarted;
        m_InputReader.MoveEnded -= OnMoveEnded;
        m_InputReader.ActionPressed -= OnActionPressed;
        m_InputReader.ActionReleased -= OnActionReleased;
        m_InputReader.PushPressed -= OnPushPressed;
    }

    private void OnDestroy()
    {
        UnregisterActions();
    }
}
