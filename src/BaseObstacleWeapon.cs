/*
 * A selectable obstacle tool is a button whose press turns off its own collider and hands the tool
 * to the ActionObstacle passed to Init, which must run first. Shoot and StopShooting do nothing
 * here; subclasses override them and read Target, which outside code sets.
 */
using UnityEngine;

public class BaseObstacleWeapon : AbstractButton
{
    [SerializeField] public ObstacleToolId ToolId;

    [SerializeField] private Vector2 _targetOffset;

    [SerializeField] public bool IsConstantShooting;

    protected ActionObstacle ActionObstacle;

    [SerializeField] protected Transform BarrelPosition;
    public Vector2 TargetOffset => _targetOffset;

    public Vector2 Target;

    public virtual void Init(ActionObstacle actionObstacle)
    {
        ActionObstacle = actionObstacle;
    }

    public virtual void Shoot(Vector2 targetPosition)
    {
    }

    public virtual void StopShooting()
    {
    }

    protected override void ButtonAction()
    {
        SetColliderState(false);

        ActionObstacle.SelectTool(this);
    }
}
