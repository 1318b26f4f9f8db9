/*
 * Balloon obstacle: when hit, it turns off its collider, lets the balloon burst, and destroys
 * itself half a second later, after the 0.1-second fade has finished.
 */
using System.Collections;
using SVGImporter;
using UnityEngine;
using Zenject;

public class BalonObstacle : SimpleObstacle
{
    [SerializeField] private BalloonSample _balloon;

    protected override void Kill()
    {
        Collider.enabled = false;
        StartCoroutine(ShowAnim());
    }

    private IEnumerator ShowAnim()
    {
        _balloon.Kill();
                        
        yield return new WaitForSeconds(.5f);

        Destroy(gameObject);
    }
}
