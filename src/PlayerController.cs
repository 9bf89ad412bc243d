/*
 * Moves and animates the player's hand from per-frame input. Update caches the move direction and
 * fires grab, release and push actions with their hand animations. FixedUpdate turns the cached
 * direction into acceleration-limited horizontal velocity and a capped turn on the Rigidbody.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private InputManager m_InputManager;
    [SerializeField] private PlayerConfiguration m_PlayerConfig;
    [SerializeField] private Rigidbody m_Rigidbody;
    [SerializeField] private CostumeGrabber m_Grabber;
    [SerializeField] private KidsPusher m_Pusher;
    
    [Header("Animation")]
    [SerializeField] private Animator m_HandAnimator;
    private static readonly int AnimRaise     = Animator.StringToHash("Raise");
    private static readonly int AnimRelease   = Animator.StringToHash("Release");
    private static readonly int AnimPush      = Animator.StringToHash("Push");
    private static readonly int AnimIsHolding = Animator.StringToHash("IsHolding");
    
    private Vector3 m_MoveDirection;
    
    void Update()
    {
        // Stored so Move and Rotate in FixedUpdate use the latest input, since fixed steps can run
        // zero or several times per frame.
        m_MoveDirection = m_InputManager.FrameInput.Direction;

        UpdateGrabber();
        UpdatePush();
    }
    
    void FixedUpdate()
    {
        Move();
        Rotate();
        // Zero out the angular velocity manually, because rigid body properties are set to freeze rotation, and unity doesn't register that that freezes angular velocity
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    #region Input Handling
    
    private void UpdateGrabber()
    {
        if (m_Grabber == null) return;

        // Press and release are checked separately, so both in one frame means grab and then
        // release.
        if (m_InputManager.FrameInput.ActionPressed)
        {
            m_HandAnimator?.SetBool(AnimIsHolding, true);
            m_HandAnimator?.SetTrigger(AnimRaise);
            m_Grabber.TryGrab();
        }

        if (m_InputManager.FrameInput.ActionReleased)
        {
            m_HandAnimator?.SetBool(AnimIsHolding, false);
            m_HandAnimator?.SetTrigger(AnimRelease);
            m_Grabber.Release();
        }
    }

    private void UpdatePush()
    {
        if (m_Pusher == null) return;

        // The push animation plays only when the pusher reports that a push happened; && skips
        // UpdatePush when the button is not pressed.
        if (m_InputManager.FrameInput.PushPressed && m_Pusher.UpdatePush())
            m_HandAnimator?.SetTrigger(AnimPush);
    }
    
    #endregion 
    
    private void Move() 
    {
        var currentVelocity = m_Rigidbody.linearVelocity;
        var horizontalVelocity = new Vector3(
            currentVelocity.x,
            0f,
            currentVelocity.z
        );
        
        Vector3 desiredVelocity = Vector3.zero;
        
        // A deadzone, to prevent the character from moving when joysticks are slightly displaced
        if (m_MoveDirection.sqrMagnitude > 0.001f)
        {
            var wishDirection = new Vector3(m_MoveDirection.x, 0f, m_MoveDirection.y).normalized;
            desiredVelocity = wishDirection * m_PlayerConfig.MovementSpeed;
        }
        
       
        Vector3 velocityDifference = desiredVelocity - horizontalVelocity;
        // Acceleration applies while there is input and deceleration while stopping. The change is
        // capped at rate times the fixed step: rate 20 with a 0.02 s step allows 0.4 units/s per
        // step.
        float rate = m_MoveDirection.sqrMagnitude > 0.001f
           ? m_PlayerConfig.Acceleration 
           : m_PlayerConfig.Deceleration;

        Vector3 clampedVelocityChange = Vector3.ClampMagnitude(velocityDifference, rate * Time.fixedDeltaTime);
        
        Vector3 newHorizontalVelocity = horizontalVelocity + clampedVelocityChange;

        // Vertical velocity is carried over unchanged, so gravity stays with the physics engine.
        m_Rigidbody.linearVelocity = new Vector3(
            newHorizontalVelocity.x,
            currentVelocity.y,
            newHorizontalVelocity.z
        );
    }

    private void Rotate()
    {
        if (m_MoveDirection.sqrMagnitude < 0.001f) return;
        
        var targetDirection = new Vector3(m_MoveDirection.x, 0f, m_MoveDirection.y).normalized;
        var targetRotation = Quaternion.LookRotation(targetDirection);
        // The turn is limited to RotationSpeed degrees per second: 360 allows at most 7.2 degrees
        // per 0.02 s step.
        var interp = Quaternion.RotateTowards(
            m_Rigidbody.rotation,
            targetRotation,
            m_PlayerConfig.RotationSpeed * Time.fixedDeltaTime
        );
        m_Rigidbody.MoveRotation(interp);
    }
}
