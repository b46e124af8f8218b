using System.Collections;

/// <summary>
/// Starts a coroutine on the CoroutineHelper.
/// </summary>
public static class Run
{
    public static UnityEngine.Coroutine Coroutine(IEnumerator routine)
    {
        return CoroutineHelper.instance.StartCoroutine(routine);
    }
}
