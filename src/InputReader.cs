/*
 * A ScriptableObject asset that wraps the generated UndressedInputActions. It turns Player action
 * phases into plain C# events and exposes the current move vector. EnablePlayerActions creates the
 * actions the first time it runs, limits bindings to the "Keyboard" group, registers this object
 * as the Player callback receiver, and then enables the Player map. OnDisable disables the maps
 * and drops the instance, so the next enable builds a fresh one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "InputReader", menuName = "Underdressed/Input/InputReader")]
public class InputReader : ScriptableObject, UndressedInputActions.IPlayerActions
{
    /// <summary>
    /// This reads Vector2.zero until EnablePlayerActions has created the actions, and again after
    /// OnDisable has cleared them.
    /// </summary>
    public Vector2 Direction => m_InputActions?.Player.Move?.ReadValue<Vector2>() ?? Vector2.zero;

    /// <summary>
    /// Each event starts with an empty delegate, so the handlers below can call Invoke without a
    /// null check.
    /// </summary>
    public event Action MoveStarted = delegate { };
    public event Action MoveEnded = delegate { };
    public event Action ActionPressed = delegate { };
    public event Action ActionReleased = delegate { };
    public event Action PushPressed = delegate { };

    private UndressedInputActions m_InputActions;

    public void EnablePlayerActions()
    {
        if (m_InputActions == null)
        {
            m_InputActions = new UndressedInputActions();
            m_InputActions.bindingMask = InputBinding.MaskByGroup("Keyboard");
            m_InputActions.Player.SetCallbacks(this);
        }

        m_InputActions.Player.Enable();
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        // Only the Started and Canceled phases raise events; Performed and other phases are
        // ignored.
        if (context.phase == InputActionPhase.Started)
        {
            MoveStarted.Invoke();
        }
        if (context.phase == InputActionPhase.Canceled)
        {
            MoveEnded.Invoke();
        }
    }

    public void OnAction(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Started)
        {
            ActionPressed.Invoke();
        }
        if (context.phase == InputActionPhase.Canceled)
        {
            ActionReleased.Invoke();
        }
    }

    public void OnPush(InputAction.CallbackContext context)
    {
        // Push only reports the start of a press, and there is no matching released event.
        if (context.phase == InputActionPhase.Started)
        {
            PushPressed.Invoke();
        }
    }

    private void OnDisable()
    {
        m_InputActions?.Player.Disable();
        m_InputActions?.UI.Disable();
        m_InputActions = null;
    }
}
