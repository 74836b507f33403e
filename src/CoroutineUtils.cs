/*
 * Static coroutine helpers that wait and then run a callback; the returned enumerator waits only
 * once it is passed to a MonoBehaviour's StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;

public class CoroutineUtils : MonoBehaviour {
    public static IEnumerator StartWaiting(float time, Action doneCallback, float increment, Action<float> incrementCallback, bool countUp = true)
    {
        float timeElapsed = 0;
        float timeRemaining = time;

        // With time 1 and increment 0.3 there are four ticks, and the loop ends at about -0.2
        // remaining; a positive increment is needed for the loop to end.
        while (timeRemaining > 0)
        {
            yield return new WaitForSeconds(increment);
            timeRemaining = timeRemaining - increment;
            timeElapsed = timeElapsed + increment;

            incrementCallback.Invoke(countUp ? timeElapsed : timeRemaining);
        }

        doneCallback.Invoke();
    }

    public static IEnumerator StartWaiting(float time, Action doneCallback)
    {
        yield return new WaitForSeconds(time);
        doneCallback.Invoke();
    }
}
