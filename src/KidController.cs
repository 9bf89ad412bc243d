/*
 * Per-kid component that holds the kid's NavMeshAgent, mannequin and KidData, and runs a state
 * machine whose current IKidState gets Tick every frame. SetKidData names the GameObject and
 * subscribes to the mannequin's costume changes, copying each change into KidData; OnDestroy
 * removes that subscription. It also carries an IsActing flag, which KidsPusher reads to refuse
 * pushes, and a stage-entry flag that can be reported once until it is reset.
 */
using UnityEngine;
using UnityEngine.AI;

public class KidController : MonoBehaviour
{
    public const string KID_TAG = "KID";
    private const string KID_NAME_PREFIX = "Kid_";
    [SerializeField] private NavMeshAgent m_KidAgent;
    [SerializeField] private Mannequin m_Mannequin;

    [Tooltip("Costume Slots")]
    [SerializeField] private Transform m_HeadSlot;
    [SerializeField] private Transform m_BodySlot;
    [SerializeField] private Transform m_LegsSlot;
    
    [Tooltip("Kid Data")]
    [SerializeField] private KidData m_KidData;

    private IPatrolStrategy m_PatrolStrategy;
    private IKidState m_CurrentState;

    private bool m_IsActing;
    public bool IsActing => m_IsActing;

    public NavMeshAgent Agent => m_KidAgent;
    public IPatrolStrategy PatrolStrategy => m_PatrolStrategy;
    /// <summary>
    /// The fallback text is used only when the data's Id is null.
    /// </summary>
    public string Name => m_KidData.Id ?? "no-data-for-kid";
    public KidData Data => m_KidData;

    public bool HasReportedStageEntry { get; private set; }

    public void SetKidData(KidData data)
    {
        m_KidData = data;

        gameObject.name = KID_NAME_PREFIX + data.Id;

        if (m_Mannequin == null)
        {
            Debug.LogError("Mannequin is null");
            return;
        }

        // Costume changes on the mannequin reach KidData only after this subscription, so kids
        // never given data do not track them.
        m_Mannequin.OnCostumeChanged += OnCostumeChanged;
    }

    private void OnDestroy()
    {
        if (m_Mannequin != null)
        {
            m_Mannequin.OnCostumeChanged -= OnCostumeChanged;
        }
    }

    private void OnCostumeChanged(BodyPart bodyPart, string costumeId)
    {
        m_KidData.SetCostumePart(bodyPart, costumeId);
    }

    private void Update()
    {
        // Nothing runs until the first ChangeState call sets a state.
        m_CurrentState?.Tick(Time.deltaTime);
    }

    public void ChangeState(IKidState newState)
    {
        // The old state exits before the new one enters. A state may call ChangeState from its own
        // Enter. For example, entering KidIdleState nests a change to KidWaitState, which leaves
        // the kid waiting once both calls return.
        m_CurrentState?.Exit();
        m_CurrentState = newState;
        // newState must not be null, because Enter is called on it straight away.
        m_CurrentState.Enter();
    }

    public void SetPatrolStrategy(IPatrolStrategy strategy)
    {
        m_PatrolStrategy = strategy;
    }

    public void SetIsActing(bool isActing)
    {
        m_IsActing = isActing;
    }
    /// <summary>
    /// This returns true only on the first call after construction or after
    /// ResetStageEntryReported, and false on every later call.
    /// </summary>
    public bool TryMarkStageEntryReported()
    {
        if (HasReportedStageEntry)
        {
            return false;
        }

        HasReportedStageEntry = true;
        return true;
    }

    public void ResetStageEntryReported()
    {
        HasReportedStageEntry = false;
    }
}
