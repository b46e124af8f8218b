/*
 * Info panel for consumer entities. A selection whose base type is CONSUMER dispatches a command
 * to show the panel, then sets the preview thumbnail and requests the localized title through
 * SetName; any deselection hides it. Show and Hide also show or hide the preview.
 */
using UnityEngine;
using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo.UI {
	public class HouseInfoPanel : UIPanel {
		public EntityPreview preview; 
		private CShowPanel showPanel;

		void Start() {
			showPanel = new CShowPanel(null, UIPanelType.INFO_HOUSE);
			Messenger.AddListener<NSelectedEntity>(OnSelectedEntity);
			Messenger.AddListener<NDeselectedEntity>(OnDeselectedEntity);
		}

		void OnDeselectedEntity(NDeselectedEntity msg) {
			Hide();
		}

		void OnSelectedEntity (NSelectedEntity msg) 
		{
			
			// Other selections return before anything changes, leaving the panel as it was.
			if(EntityTypeHelper.GetBaseType(msg.type) != EntityType.CONSUMER)
				return;

			Messenger.Dispatch(showPanel);
			preview.SetSprite(msg.entity.Data.ThumbnailName);
			SollaVik.Loc.Get(msg.entity.Data.LocalizedName, SetName);
			SollaVik.Loc.Forget(msg.entity.Data.LocalizedName, SetName);
		}

		void SetName(string str){
			preview.entityTitle.text = str;
		}

		public override void Show() 
		{
			base.Show();
			preview.Show();
		}

		public override void Hide() 
		{
			base.Hide();
			preview.Hide();
		}
	}
}
