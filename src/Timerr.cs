/*
 * SetInterval adds an entry to a static list and returns its id, and the object's Update counts
 * every entry down by the frame time and fires it at zero. ClearTimer and ClearTimers drop entries
 * from that same list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Repeating timers run on the main thread by a hidden persistent object. Ids start at 1.
/// </summary>
public class Timerr : MonoBehaviour
{
    private static Timerr instance;
    private static int lastTag;
    private static List<TimerComponent> timers = new List<TimerComponent>();

    public static int SetInterval(float seconds, Action func)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Timerr");
            instance = go.AddComponent<Timerr>();
            DontDestroyOnLoad(go);
        }
        timers.Add(new TimerComponent { tag = ++lastTag, interval = seconds, life = seconds, func = func });
        return lastTag;
    }

    public static void ClearTimer(int id)
    {
        timers.RemoveAll(t => t.tag == id);
    }

    public static void ClearTimers()
    {
        timers.Clear();
    }

    private void Update()
    {
        // The snapshot lets a callback add or clear timers mid-loop; a timer cleared earlier in
        // the same frame is still counted down and may fire once more.
        foreach (TimerComponent timer in timers.ToArray())
        {
            timer.life -= Time.deltaTime;
            if (timer.life <= 0)
            {
                // Adding the interval keeps the overshoot: with interval 1 and life -0.02 the next
                // countdown starts at 0.98, and a timer fires at most once per frame.
                timer.life += timer.interval;
                timer.count++;
                timer.func();
            }
        }
    }
}
