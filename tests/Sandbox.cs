using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body with the game, the engine stand-in and the player loaded afresh, as a new
/// start of the program would have them: the scripts keep their state in statics.
/// The body must be a lambda that captures nothing.
/// </summary>
public static class Sandbox
{
    static readonly string[] Fresh = { "Game", "Stubs", "Player", "Tests" };

    class FreshContext : AssemblyLoadContext
    {
        public FreshContext() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(Fresh, name.Name) < 0) return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    public static void Run(Action body)
    {
        var context = new FreshContext();
        try
        {
            var tests = context.LoadFromAssemblyName(typeof(Sandbox).Assembly.GetName());
            var type = tests.GetType(body.Method.DeclaringType.FullName, true);
            object target = body.Method.IsStatic ? null : Activator.CreateInstance(type, true);
            var method = type.GetMethod(body.Method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
    }

    /// <summary>From the title: waits out the opening fade, taps Start, waits `wait` seconds for the
    /// next scene and looks.</summary>
    public static string TapStart(int wait = 1)
    {
        Player.Run("wait 1");
        Player.Run("tap Start");
        Player.Run($"wait {wait}");
        return Player.Run("look");
    }

    /// <summary>A new empty folder for the save file.</summary>
    public static string SaveFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
