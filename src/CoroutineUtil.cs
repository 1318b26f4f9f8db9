/*
 * Yields one frame at a time until the given seconds of real time have passed, so Time.timeScale
 * has no effect on it.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtil
{
    public static IEnumerator WaitForRealSeconds(float time)
    {
        var start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
