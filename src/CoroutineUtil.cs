/*
 * Waits in unscaled real seconds and yields each frame, so the wait still ends when Time.timeScale
 * is zero.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtil {
    public static IEnumerator WaitForRealSeconds(float time) {
        var start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time) {
            yield return null;
        }
    }
}
