// Stand-in for the game engine's coroutine yield types (UnityEngine); see README.
using System;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<System.Collections.IEnumerator> stack =
            new System.Collections.Generic.Stack<System.Collections.IEnumerator>();
        internal Func<bool> ready;
        internal int endOfFrame;
        internal int lastStep;
        internal bool done;
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes after the frame's LateUpdate and triggers.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>Waits the given seconds of unscaled time, counted from the first check.</summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _seconds;
        private float _until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f)
                {
                    _until = Time.realtimeSinceStartup + _seconds;
                }
                if (Time.realtimeSinceStartup < _until)
                {
                    return true;
                }
                _until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    /// <summary>An operation that finishes later; isDone may be set from another thread.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool _isDone;
        private volatile float _progress;

        public bool isDone
        {
            get => _isDone;
            internal set
            {
                _isDone = value;
                if (value)
                {
                    _progress = 1f;
                }
            }
        }

        public float progress
        {
            get => _progress;
            internal set => _progress = value;
        }
    }
}
