using UnityEngine;

/// <summary>
/// Short logging calls. The arguments are joined with spaces.
/// </summary>
public static class D
{
    public static void Log(params object[] args)
    {
        Debug.Log(Join(args));
    }

    public static void Warn(params object[] args)
    {
        Debug.LogWarning(Join(args));
    }

    public static void Err(params object[] args)
    {
        Debug.LogError(Join(args));
    }

    private static string Join(object[] args)
    {
        return string.Join(" ", args);
    }
}
