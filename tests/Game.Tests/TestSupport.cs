using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        /// <summary>Runs Noname_LetsPlay through the input lines (a frame a line, N for "wait N") and returns its log.</summary>
        public static LogCapture LetsPlay(params string[] lines)
        {
            var log = new LogCapture();
            Host("Noname_LetsPlay", lines.Sum(l => l.StartsWith("wait ") ? int.Parse(l.Substring(5)) : 1), lines);
            return log;
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++) EngineLoop.Frame();
        }
    }
}
