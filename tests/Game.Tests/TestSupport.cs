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

        /// <summary>Runs Noname_LetsPlay through the input lines and returns its log.</summary>
        public static LogCapture LetsPlay(params string[] lines)
        {
            var log = new LogCapture();
            Host("Noname_LetsPlay", 0);
            Lines(lines);
            return log;
        }

        /// <summary>Applies input lines as the host does: each line is followed by a frame, "wait N" by N frames.</summary>
        public static void Lines(params string[] lines)
        {
            foreach (var line in lines)
            {
                var wait = line.StartsWith("wait ");
                if (!wait) Assert.True(EngineLoop.Input(line), line);
                Frames(wait ? int.Parse(line.Substring(5)) : 1);
            }
        }

        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
            Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++) EngineLoop.Frame();
        }
    }
}
