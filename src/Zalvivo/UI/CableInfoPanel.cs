/*
 * Info panel for a selected cable, transformer or Sweden-tagged entity. A selection stores the
 * entity, sets the buttons, loads its thumbnail and localized name into the preview and dispatches
 * CShowPanel for INFO_CABLE. Deselection hides the panel and clears the entity. Delete and repair
 * clicks go out as messages carrying the stored entity, and an NTurnOnOffEntity for that same
 * entity refreshes the buttons.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

namespace Zalvivo.UI {
    public class CableInfoPanel : UIPanel
    {
        public Button btnRepair;
        public Button btnDelete;
        public Image imgLocked;
        public EntityPreview preview;

        private ICircuitEntityBehaviour entity;
        /// <summary>
        /// The request and delete messages are created once and reused, with their entity
        /// overwritten before each dispatch.
        /// </summary>
        private QRepairRequest repairRequest;
        private CShowPanel showPanel;
        private CDeleteEntity delEntity;

        void Start()
        {
            entity = null;
            showPanel = new CShowPanel(null, UIPanelType.INFO_CABLE);
            repairRequest = new QRepairRequest();
            delEntity = new CDeleteEntity();
            Messenger.AddListener<NSelectedEntity>(OnSelectedEntity);
            Messenger.AddListener<NDeselectedEntity>(OnDeselectedEntity);
            Messenger.AddListener<NTurnOnOffEntity>((msg) => OnCableOut(msg.entity));
        }

        void OnDeselectedEntity(NDeselectedEntity msg)
        {
            Hide();
        }

        void OnSelectedEntity(NSelectedEntity msg)
        {
            // Other selections are ignored and leave the panel and the stored entity unchanged.
            if (EntityTypeHelper.GetBaseType(msg.type) != EntityType.CABLE && EntityTypeHelper.GetBaseType(msg.type) != EntityType.TRANSFORMER && !EntityTypeHelper.HasTag(msg.type, EntityType.SWEDEN))
            {
                return;
            }

            entity = msg.entity as ICircuitEntityBehaviour;
            UpdateButtons();

            Zalvivo.UI.SpriteCacher.Get(msg.entity.Data.ThumbnailName,preview.SetSprite);
            Loc.Get(msg.entity.Data.LocalizedName, SetName);
            Loc.Forget(msg.entity.Data.LocalizedName, SetName);
            Messenger.Dispatch(showPanel);
        }

        void SetName(string str)
        {
            preview.entityTitle.text = str;
        }

        void UpdateButtons()
        {
            imgLocked.gameObject.SetActive(entity.Data.Locked);
            // Delete shows only for an unlocked entity without the BROKEN tag; the repair button
            // stays hidden here.
            btnDelete.gameObject.SetActive(!entity.Data.Locked & !(TagsUtil.HasTag(entity.Data.Tags, EntityTags.BROKEN)));
            btnRepair.gameObject.SetActive(false);
        }

        void OnCableOut(Zalvivo.Interfaces.IGameEntityBehaviour ent)
        {
            // Reference check: toggles on any other entity are ignored.
            if (ent != entity) { return; }
            UpdateButtons();
        }

        void OnClickRepair()
        {
            Messenger.Dispatch(new NGUIButtonClick());
            repairRequest.entity = entity;
            Messenger.Dispatch(repairRequest);

            // The dispatch acts as a query; if no listener has set a job afterwards, the buttons
            // are left as they were.
            if (repairRequest.job == null)
            {
                return;
            }
            
            UpdateButtons();
        }

        void OnClickDelete()
        {
            Messenger.Dispatch(new NGUIButtonClick());
            delEntity.entity = entity;
            Messenger.Dispatch(delEntity);
        }

        public override void Show()
        {
            base.Show();
            // Click listeners exist only between Show and Hide, which removes exactly these two.
            btnRepair.onClick.AddListener(OnClickRepair);
            btnDelete.onClick.AddListener(OnClickDelete);
            // Deactivating and then reactivating makes Unity run OnDisable and OnEnable again on
            // this object and its children.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            preview.Show();
        }

        public override void Hide()
        {
            base.Hide();
            preview.Hide();
            btnRepair.onClick.RemoveListener(OnClickRepair);
            btnDelete.onClick.RemoveListener(OnClickDelete);
            entity = null;
        }
    }
}
