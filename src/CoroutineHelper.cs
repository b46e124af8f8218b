/// <summary>
/// Runs coroutines for objects that are not MonoBehaviours or may be disabled meanwhile.
/// </summary>
public class CoroutineHelper : MonoSingleton<CoroutineHelper>
{
}
