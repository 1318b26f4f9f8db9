/*
 * A button component holding an action obstacle and a tool id as serialized fields.
 */
using UnityEngine;

public class ButtonSelectWeapon : AbstractButton
{
    [SerializeField] 
    private ActionObstacle _actionObstacle;
    [SerializeField] 
    private ObstacleToolId _toolId;
    
    protected override void ButtonAction()
    {
    }
}
