/*
 * When a Player-tagged collider enters, runs the linked obstacle's Execute and destroys this
 * trigger, so it fires only once.
 */
using UnityEngine;

public class TriggerActiveObstacle : MonoBehaviour
{
    [SerializeField]
    private IObstacle _obstacle;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _obstacle.Execute();
            Destroy(gameObject);
        }
    }
}
