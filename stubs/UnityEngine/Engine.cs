// Stand-in for the Unity engine, not Unity: the fixed-step frame loop, time and coroutines.
// Engine is the host's and the tests' handle on it: register scenes, step frames, feed the button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 0.125f;

        public static Func<bool> button;
        public static Func<bool> escape;

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.registered[name] = build;
        }

        // One frame: pending loads, Start where due, Update, coroutines, then OnPreRender on cameras
        public static void Step()
        {
            Time.time += frameTime;
            SceneManager.FinishLoads();
            List<MonoBehaviour> behaviours = Running();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started_ && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour != null)
                {
                    behaviour.started_ = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started_ && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour != null)
                {
                    behaviour.Send("Update");
                }
            }
            Coroutine.RunDue();
            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour.GetComponent<Camera>() != null)
                {
                    behaviour.Send("OnPreRender");
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                Object.Destroy(gameObject);
            }
            SceneManager.Reset();
            Coroutine.running.Clear();
            Application.quitting = null;
            button = null;
            escape = null;
            Time.time = 0f;
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in GameObject.all)
            {
                if (gameObject.live && gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is MonoBehaviour behaviour && behaviour.enabled)
                        {
                            behaviours.Add(behaviour);
                        }
                    }
                }
            }
            return behaviours;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock_ = Stopwatch.StartNew();

        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at one eighth of a second in this stub, where Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.frameTime; } }
        /// <summary>
        /// This clock starts when Time is first used, not at application start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock_.Elapsed.TotalSeconds; } }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    // Runs until its first yield at once, then each frame after Update: null waits a frame, WaitForSeconds that long
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        private readonly MonoBehaviour owner_;
        private readonly IEnumerator routine_;
        private float resumeTime_;
        private bool done_;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            owner_ = owner;
            routine_ = routine;
            Advance();
            if (!done_)
            {
                running.Add(this);
            }
        }

        private void Advance()
        {
            done_ = !routine_.MoveNext();
            WaitForSeconds wait = routine_.Current as WaitForSeconds;
            resumeTime_ = Time.time + Math.Max(Time.deltaTime, wait != null ? wait.seconds : 0f);
        }

        // A coroutine stops with its object, destroyed or inactive
        internal static void RunDue()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.owner_ == null || !coroutine.owner_.gameObject.activeInHierarchy)
                {
                    coroutine.done_ = true;
                }
                else if (!coroutine.done_ && Time.time >= coroutine.resumeTime_)
                {
                    coroutine.Advance();
                }
            }
            running.RemoveAll(c => c.done_);
        }
    }
}
