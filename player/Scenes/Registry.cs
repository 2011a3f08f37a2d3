using System.Linq;
using System.Reflection;

/// <summary>
/// Registers every scene and prefab: calls each `public static void Register()` of every static class in the
/// player assembly (in type-name order), once.
/// </summary>
public static class Registry
{
    static bool s_Done;

    public static void RegisterAll()
    {
        if (s_Done)
            return;
        s_Done = true;
        foreach (var type in typeof(Registry).Assembly.GetTypes().Where(t => t.IsAbstract && t.IsSealed).OrderBy(t => t.FullName))
            type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, System.Type.EmptyTypes)?.Invoke(null, null);
    }
}
