using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using Xunit;
using SollaVik;
using UnityEngine;
using Zalvivo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that run the game: each test starts from a fresh engine and fresh static
    /// game state, with its own save folder, and boots the game the way the host does.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        public const float Frame = Host.Program.FrameTime;
        protected readonly string dataDir;

        protected GameTest()
        {
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            ResetStatics();
            UnityEngine.Random.InitState(1);
        }

        public virtual void Dispose()
        {
            ResetStatics();
        }

        private static List<KeyValuePair<FieldInfo, object>> initialStatics;

        /// <summary>
        /// Clears the engine and sets every static field of the game back to its first value: a
        /// fresh object where that value was one made with a parameterless constructor.
        /// </summary>
        protected static void ResetStatics()
        {
            Engine.Reset();
            if (initialStatics == null)
            {
                initialStatics = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type type in typeof(Messenger).Assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (!field.IsLiteral && !field.IsInitOnly)
                            initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                    }
                }
            }
            foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
            {
                object value = entry.Value;
                if (value is Array array)
                    value = array.Clone();
                else if (value != null && !(value is string) && !(value is Delegate) && !value.GetType().IsValueType
                    && value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    value = Activator.CreateInstance(value.GetType(), true);
                entry.Key.SetValue(null, value);
            }
        }

        /// <summary>Boots as the host does and runs frames until setup is complete.</summary>
        protected ModuleRefs Boot(bool autoplay = false)
        {
            ModuleRefs modules = null;
            Messenger.AddListener<Zalvivo.NSetupComplete>(msg => modules = msg.modules);
            Host.Program.Boot(autoplay);
            for (int i = 0; i < 30 && modules == null; i++) Engine.RunFrame(Frame);
            Assert.NotNull(modules);
            return modules;
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        protected static void Step(float seconds)
        {
            for (float t = 0; t < seconds; t += Frame) Engine.RunFrame(Frame);
        }

        /// <summary>Keeps the last message of type T that is dispatched.</summary>
        protected static Func<T> Last<T>() where T : Message
        {
            T last = null;
            Messenger.AddListener<T>(msg => last = msg);
            return () => last;
        }
    }
}
