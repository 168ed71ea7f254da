using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each test in a fresh load context, so the game, the stand-ins and the example start anew as in a new process,
/// with its own save folder; a test fails when the game logged an error or an exception.
/// </summary>
public static class Sandbox
{
    /// <summary>
    /// Each load context holds its own copy of this field, and only the copy in the fresh context
    /// is ever set.
    /// </summary>
    static bool inside;
    static string errors = "";

    /// <summary>What the game logged in this test, a line each.</summary>
    public static readonly List<string> Logged = new List<string>();

    public static bool Enter(object test, [CallerMemberName] string method = null)
    {
        if (inside)
        {
            return false;
        }
        FreshContext context = new FreshContext();
        try
        {
            // Loads this same assembly again, so its Sandbox type and all statics are separate
            // from the caller's.
            Type sandbox = context.LoadFromAssemblyPath(typeof(Sandbox).Assembly.Location).GetType(typeof(Sandbox).FullName);
            sandbox.GetMethod(nameof(Run), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { test.GetType().FullName, method });
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the test's own exception with its stack, rather than the reflection
            // wrapper.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
        return true;
    }

    static void Run(string type, string method)
    {
        inside = true;
        // Each test gets its own save folder, which is removed in the finally block.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "bigwinner-" + Guid.NewGuid());
        Application.logMessageReceived += (message, stackTrace, logType) =>
        {
            Logged.Add(message);
            if (logType == LogType.Error || logType == LogType.Exception)
            {
                errors += message + "\n" + stackTrace + "\n";
            }
        };
        try
        {
            object test = Activator.CreateInstance(typeof(Sandbox).Assembly.GetType(type));
            test.GetType().GetMethod(method).Invoke(test, null);
            // Reached only when the body returned without throwing, so logged errors fail an
            // otherwise passing test.
            Assert.True(errors == "", errors);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
    }

    class FreshContext : AssemblyLoadContext
    {
        /// <summary>
        /// Collectible, so Unload can free the context after each test.
        /// </summary>
        public FreshContext() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // xunit assemblies stay in the default context so Assert exceptions keep the runner's
            // types. Names with no file in the output folder also fall back there (null).
            return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
        }
    }
}
