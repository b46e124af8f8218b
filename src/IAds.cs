/// <summary>
/// Shows ads. Results go to the IAdsHandler given on creation.
/// </summary>
public interface IAds {
	bool Play(string placementID);
	bool IsReady(string placementID);
}
