// Stands in for CodeStage Advanced FPS Counter: draws nothing; the memory counter reads the process's own figures.
using System;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode
    {
        Normal,
        Background
    }

    public class MemoryCounterData
    {
        /// <summary>Bytes the process holds.</summary>
        public long LastTotalValue { get { return Environment.WorkingSet; } }

        /// <summary>Bytes allocated on the managed heap.</summary>
        public long LastAllocatedValue { get { return GC.GetTotalMemory(false); } }
    }

    public class AFPSCounter : MonoBehaviour
    {
        public static AFPSCounter Instance { get; private set; }

        public OperationMode OperationMode = OperationMode.Normal;

        public MemoryCounterData memoryCounter = new MemoryCounterData();

        /// <summary>Puts the counter on its own GameObject unless one is already there.</summary>
        public static AFPSCounter AddToScene()
        {
            if (Instance == null) Instance = new GameObject("Advanced FPS Counter").AddComponent<AFPSCounter>();
            return Instance;
        }
    }
}
