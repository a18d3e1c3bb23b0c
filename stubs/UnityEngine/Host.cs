// Stand-in for the Unity engine, and not part of Unity: the host's driver. It runs the frames,
// clears the scene, binds and presses keys, and shows on the console what the screen and speakers
// would, a run of one line folded into one line with a count.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        static string pending;
        static int repeats;

        static float FrameStep => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60;

        // Starts, physics, Updates, coroutines that are due, then those waiting for the frame's end.
        public static void Frame()
        {
            Time.Advance(FrameStep);

            List<MonoBehaviour> unstarted;
            while ((unstarted = GameObject.Active<MonoBehaviour>().FindAll(s => !s.started && s.enabled)).Count > 0)
            {
                foreach (MonoBehaviour script in unstarted)
                {
                    script.started = true;
                    script.Send("Start");
                }
            }

            Physics.Step(Time.deltaTime);

            foreach (MonoBehaviour script in GameObject.Active<MonoBehaviour>())
            {
                if (script.started && script.Runs)
                {
                    script.Send("Update");
                }
            }

            Resume(false);
            Resume(true);
            Input.pressed.Clear();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in MonoBehaviour.routines.ToList())
            {
                if (routine.stopped || routine.Due(endOfFrame))
                {
                    routine.Step();
                }
            }
        }

        // Runs frames until that many seconds of frames have passed, paused or not.
        public static void Wait(float seconds)
        {
            for (float left = seconds; left > 1e-4f; left -= FrameStep)
            {
                Frame();
            }
        }

        public static void BindAxis(string axisName, KeyCode key)
        {
            Input.axes[axisName] = key;
        }

        // Holds the key down for one frame, then runs one frame with it released.
        public static void PressKey(KeyCode key)
        {
            Input.held.Add(key);
            Input.pressed.Add(key);
            Frame();
            Input.held.Remove(key);
            Frame();
        }

        // Destroys every object and starts time, input and the frame rate anew.
        public static void Clear()
        {
            foreach (GameObject gameObject in GameObject.scene)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            GameObject.scene.Clear();
            MonoBehaviour.routines.Clear();
            Physics.touching.Clear();
            Input.axes.Clear();
            Input.held.Clear();
            Input.pressed.Clear();
            Time.Reset();
            Application.targetFrameRate = -1;
            RenderSettings.skybox = null;
            Flush();
        }

        internal static void Show(string line)
        {
            if (line == pending)
            {
                repeats++;
                return;
            }
            Flush();
            pending = line;
            repeats = 1;
        }

        // Writes out the line still being counted.
        public static void Flush()
        {
            if (pending != null)
            {
                Console.WriteLine(repeats > 1 ? pending + " (x" + repeats + ")" : pending);
            }
            pending = null;
        }
    }
}
