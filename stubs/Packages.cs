// Stand-ins for four asset-store packages: DOTween (DG.Tweening), Feel (MoreMountains.Feedbacks),
// TigerForge's EventManager (TigerForge) and Mask Transitions (MaskTransitions).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's DelayedCall returns a Tween that can be killed, but this stub returns nothing.
    /// </summary>
    public static class DOVirtual
    {
        /// <summary>Runs the callback once, after that much game time.</summary>
        public static void DelayedCall(float delay, TweenCallback callback) => Engine.After(delay, () => callback());
    }
}

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : Behaviour
    {
        /// <summary>What the scene put into this player; playing runs it.</summary>
        public UnityEvent actions = new UnityEvent();
        [NonSerialized] private bool playing, initialized;
        public bool IsPlaying => playing;

        public void Initialization(bool forceInitialization = false)
        {
            if (initialized && !forceInitialization) return;
            initialized = true;
            playing = false;
        }

        public void PlayFeedbacks()
        {
            playing = true;
            actions.Invoke();
        }

        public void StopFeedbacks() => playing = false;
    }

    public class MMF_Particles
    {
    }
}

namespace TigerForge
{
    public static class EventManager
    {
        internal static readonly List<(string name, Action action)> listeners = new List<(string, Action)>();

        public static void StartListening(string eventName, Action callBack, string ID = "") => listeners.Add((eventName, callBack));

        internal static void StopListening(string eventName, Action callBack) => listeners.Remove((eventName, callBack));

        public static void EmitEvent(string eventName)
        {
            foreach (var listener in listeners.Where(l => l.name == eventName).ToList()) listener.action();
        }
    }

    public class EventsGroup
    {
        private readonly List<(string name, Action action)> events = new List<(string, Action)>();

        public void Add(string eventName, Action callBack) => events.Add((eventName, callBack));
        public void StartListening() => events.ForEach(e => EventManager.StartListening(e.name, e.action));
        public void StopListening() => events.ForEach(e => EventManager.StopListening(e.name, e.action));
    }
}

namespace MaskTransitions
{
    public class TransitionManager
    {
        public static TransitionManager Instance { get; } = new TransitionManager();

        /// <summary>Loads the scene after delay seconds of game time; 0 loads it at the end of this frame.</summary>
        public void LoadLevel(string levelName, float delay = 0)
        {
            if (delay <= 0) UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
            else Engine.After(delay, () => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName));
        }
    }
}
