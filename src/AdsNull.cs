/// <summary>
/// Ads that are never ready; each Play call reports failure to the handler at once.
/// </summary>
public class AdsNull : IAds {

	IAdsHandler handler;

	public AdsNull(IAdsHandler handler) {
		this.handler = handler;
	}

	public bool IsReady(string placementID) {
		return false;
	}
	
	public bool Play(string placementID) {
		handler.OnAdFailed();
		return false;
	}
}
