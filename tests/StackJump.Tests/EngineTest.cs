using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StackJump.Tests
{
    /// <summary>Each test starts a fresh world on a fresh save folder; Restart() is a second start on the same folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "stackjump-test-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(SaveFolder);
            Engine.Reset(SaveFolder);
        }

        protected void Restart() => Engine.Reset(SaveFolder);

        public void Dispose()
        {
            Engine.Reset(SaveFolder);
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }
    }
}
