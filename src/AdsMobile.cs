/*
 * Wraps Unity Ads for one handler. Play shows a placement only when it is ready. Every show uses
 * the shared ShowOptions, whose callback calls HyperTime.Start, dispatches a load of the current
 * level, and then tells the handler whether the ad failed, was skipped or finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Zalvivo.Data;
	
public class AdsMobile : IAds {

	private ShowOptions options;
	private IAdsHandler handler;

	public AdsMobile(IAdsHandler handler) {
		this.handler = handler;

		// Setup Advertisements
		options = new ShowOptions();
		options.resultCallback += this.Callbacks;

		if (!Advertisement.isSupported) {
			D.Warn("Unity Ads is not supported on this platform");
			return;
		}
	}

	private void Callbacks(ShowResult result) {
		if(handler == null) return;

		SollaVik.HyperTime.Start();
		SollaVik.Messenger.Dispatch(new Zalvivo.CLoadLevel(string.Empty,GenericStatus.CURRENT,false));

		switch(result) {
			case ShowResult.Failed:
				handler.OnAdFailed();
				break;
			case ShowResult.Skipped:
				handler.OnAdSkipped();
				break;
			case ShowResult.Finished:
				handler.OnAdFinished();
				break;
		}
	}

	public bool Play(string placementID) {
		// An empty id becomes null, which Advertisement treats as the default placement.
		if(string.IsNullOrEmpty(placementID)) {
			placementID = null;
		}
		
		if(!Advertisement.IsReady(placementID)) {
			return false;
		}

		Advertisement.Show(placementID,options);
		return true;
	}

	public bool IsReady(string placementID) {
		return Advertisement.IsReady(placementID);
	}
}
