using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RSG;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorneren.Tests.Support
{
    /// <summary>Runs the stand-in engine's player loop for tests.</summary>
    public static class Engine
    {
        /// <summary>A fresh engine with a data folder of its own.</summary>
        public static string Reset()
        {
            EnginePlayer.Reset();
            EnginePlayer.RealTime = false;
            var theData = Path.Combine(Path.GetTempPath(), "lorneren-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(theData);
            Application.persistentDataPath = theData;
            Application.temporaryCachePath = theData;
            return theData;
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
        public static void RunUntil(Func<bool> aCondition, int aSeconds = 10)
        {
            var theClock = Stopwatch.StartNew();
            while (!aCondition())
            {
                Assert.True(theClock.Elapsed.TotalSeconds < aSeconds, "timed out waiting on the player loop");
                EnginePlayer.Frame();
                Thread.Sleep(2);
            }
        }

        /// <summary>Runs frames until the promise settles; gives its value, or throws its rejection.</summary>
        public static T Await<T>(IPromise<T> aPromise)
        {
            bool theDone = false;
            T theValue = default(T);
            Exception theError = null;
            aPromise.Then(v => { theValue = v; theDone = true; }).Catch(e => { theError = e ?? new Exception("rejected"); theDone = true; });
            RunUntil(() => theDone);
            if (theError != null) throw theError;
            return theValue;
        }
    }
}
