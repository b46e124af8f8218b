/// <summary>
/// Receives the result of an ad shown by IAds.
/// </summary>
public interface IAdsHandler {
	void OnAdFinished();
	void OnAdSkipped();
	void OnAdFailed();
}
