/// <summary>
/// One state of a kid, driven by KidController.
/// </summary>
public interface IKidState
{
    void Enter();
    void Tick(float deltaTime);
    void Exit();
}
