/*
 * Turns the main camera's color correction, bloom and antialiasing on or off each time a panel is
 * entered. Tutorial, menu, pause-menu and game-over panels switch them off, and every other panel
 * switches them on as far as the device level allows. Create builds one shared instance on its
 * first call. The constructor reads the camera components and the device info at that moment, so
 * both must already be available.
 */
using UnityEngine;
using SollaVik;
using UnityEngine.UI; 

namespace Zalvivo.Managers{	
	public class VFXManager{	

		public VFXManager(){
            antialias = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
            colorCorr = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();            
            bloom = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();

            deviceInfo = DeviceTable.Instance.GetInfo();

            Messenger.AddListener<NEnterPanel>(OnEnterPanel);
        }

        public static VFXManager Create(){
			// Only the first call constructs, so the panel listener is registered just once.
			instance = instance ?? new VFXManager();			
			return instance;
		}


        private void OnEnterPanel(NEnterPanel msg)
        {
            bool enableVFX = msg.type != Zalvivo.UI.UIPanelType.TUTORIAL &&
                                msg.type != Zalvivo.UI.UIPanelType.MENU &&
                                msg.type != Zalvivo.UI.UIPanelType.MENU_PAUSE &&
                                msg.type != Zalvivo.UI.UIPanelType.GAME_OVER;
            EnableVFX(enableVFX);
        }

        private void EnableVFX(bool enable)
        {
            
            // Level 0 gets no effects, level 1 only color correction, and level 2 or higher all
            // three.
            colorCorr.enabled = enable && deviceInfo.level > 0;
            bloom.enabled = enable && deviceInfo.level > 1;
            antialias.enabled = enable && deviceInfo.level > 1;


        }

			
		
		static VFXManager instance;


        UnityStandardAssets.ImageEffects.Antialiasing antialias;
        UnityStandardAssets.ImageEffects.ColorCorrectionCurves colorCorr;
        UnityStandardAssets.ImageEffects.BloomOptimized bloom;

        DeviceInfo deviceInfo;
    }
}
