using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, written out plainly in place of the class generated from the
/// actions asset: map Player (Move, Action, Push) and map UI, every binding in group "Keyboard".
/// </summary>
public class UndressedInputActions
{
    private const string KeyboardGroup = "Keyboard";

    private readonly InputActionMap m_Player = new InputActionMap("Player");
    private readonly InputActionMap m_UI = new InputActionMap("UI");
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Action;
    private readonly InputAction m_Player_Push;

    public UndressedInputActions()
    {
        m_Player_Move = m_Player.AddAction("Move", InputActionType.Value);
        m_Player_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w", KeyboardGroup)
            .With("Down", "<Keyboard>/s", KeyboardGroup)
            .With("Left", "<Keyboard>/a", KeyboardGroup)
            .With("Right", "<Keyboard>/d", KeyboardGroup)
            .With("Up", "<Keyboard>/upArrow", KeyboardGroup)
            .With("Down", "<Keyboard>/downArrow", KeyboardGroup)
            .With("Left", "<Keyboard>/leftArrow", KeyboardGroup)
            .With("Right", "<Keyboard>/rightArrow", KeyboardGroup);

        m_Player_Action = m_Player.AddAction("Action", InputActionType.Button);
        m_Player_Action.AddBinding("<Keyboard>/e", groups: KeyboardGroup);

        m_Player_Push = m_Player.AddAction("Push", InputActionType.Button);
        m_Player_Push.AddBinding("<Keyboard>/f", groups: KeyboardGroup);
    }

    /// <summary>
    /// Applies to both maps: only bindings in the mask's group act.
    /// </summary>
    public InputBinding? bindingMask
    {
        get => m_Player.bindingMask;
        set
        {
            m_Player.bindingMask = value;
            m_UI.bindingMask = value;
        }
    }

    public PlayerActions Player => new PlayerActions(this);
    public UIActions UI => new UIActions(this);

    public readonly struct PlayerActions
    {
        private readonly UndressedInputActions m_Wrapper;

        public PlayerActions(UndressedInputActions wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Action => m_Wrapper.m_Player_Action;
        public InputAction Push => m_Wrapper.m_Player_Push;

        public void Enable() => m_Wrapper.m_Player.Enable();
        public void Disable() => m_Wrapper.m_Player.Disable();

        public void SetCallbacks(IPlayerActions instance)
        {
            Subscribe(Move, instance.OnMove);
            Subscribe(Action, instance.OnAction);
            Subscribe(Push, instance.OnPush);
        }

        private static void Subscribe(InputAction action, System.Action<InputAction.CallbackContext> callback)
        {
            action.started += callback;
            action.performed += callback;
            action.canceled += callback;
        }
    }

    public readonly struct UIActions
    {
        private readonly UndressedInputActions m_Wrapper;

        public UIActions(UndressedInputActions wrapper)
        {
            m_Wrapper = wrapper;
        }

        public void Enable() => m_Wrapper.m_UI.Enable();
        public void Disable() => m_Wrapper.m_UI.Disable();
    }

    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnAction(InputAction.CallbackContext context);
        void OnPush(InputAction.CallbackContext context);
    }
}
