// Stand-in for More Effective Coroutines (MovementEffects.Timing): IEnumerator<float> coroutines on the engine clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        private class Routine
        {
            public IEnumerator<float> handle;
            public string tag;
            public float resumeAt;
            public int steppedFrame;
            public bool dead;
        }

        private static readonly List<Routine> routines = new List<Routine>();

        static Timing()
        {
            Engine.Ticked += Update;
            Engine.Resetting += () => routines.Clear();
        }

        // The first step runs at once; the handle is the coroutine itself.
        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag = null)
        {
            if (coroutine == null)
                return null;
            Routine r = new Routine { handle = coroutine, tag = tag };
            routines.Add(r);
            Step(r);
            return coroutine;
        }

        // The yielded value is the time to resume at: 0 or less means the next frame.
        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        public static void KillCoroutines(string tag)
        {
            Kill(r => r.tag == tag);
        }

        public static void KillCoroutines(IEnumerator<float> handle)
        {
            Kill(r => r.handle == handle);
        }

        // Ends the coroutine once the object is destroyed or inactive.
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
                yield return coroutine.Current;
        }

        private static void Kill(Predicate<Routine> match)
        {
            foreach (Routine r in routines.FindAll(match))
                r.dead = true;
            routines.RemoveAll(match);
        }

        // A coroutine that throws ends; the exception goes on to the caller (the engine reports it).
        private static void Step(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            bool more = false;
            try
            {
                more = r.handle.MoveNext();
            }
            finally
            {
                if (!more)
                {
                    r.dead = true;
                    routines.Remove(r);
                }
                else
                    r.resumeAt = r.handle.Current;
            }
        }

        // Routines stepped earlier in this frame wait for the next one.
        private static void Update()
        {
            foreach (Routine r in routines.ToArray())
            {
                try
                {
                    if (!r.dead && r.steppedFrame != Time.frameCount && Time.time + 0.0001f >= r.resumeAt)
                        Step(r);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}
