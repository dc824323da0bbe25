using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Captures the log while a test runs.</summary>
    public sealed class LogCapture : IDisposable
    {
        private readonly Action<string> _previous = Debug.Sink;
        public readonly List<string> Lines = new List<string>();

        public LogCapture() => Debug.Sink = Lines.Add;
        public void Dispose() => Debug.Sink = _previous;
    }

    public static class Run
    {
        /// <summary>Starts the host on a scene and runs the given input lines.</summary>
        public static void Host(string scene, int frames, params string[] input) =>
            global::Host.Program.Run(scene, frames, new StringReader(string.Join("\n", input)));
    }
}
