/*
 * Menu panel that links the node map to UI input and to panel changes. When NNodeMapLoaded arrives
 * it places the map root at y 2000 and routes PointerHandler clicks and pans to the map. Only then
 * does it start handling enter and exit messages, so those handlers can rely on nodeMap being set.
 * Entering the menu turns the map camera on, and while the splash has not run it also hooks the
 * camera reset and intro move to the splash; leaving turns the camera off.
 */
using SollaVik;
using Zalvivo.Data;
using Zalvivo.Managers;
using Zalvivo.NodeMenu;
using UnityEngine;
using UnityEngine.Events;

namespace Zalvivo.UI
{
    public class NodeMapPanel : UIPanel
    {
        [SerializeField]
        private SplashPanel splashPanel;
        [SerializeField]
        private PointerHandler pointerHandler;
        [SerializeField]
        private RectTransform content;

        private RenderTexture renderTexture;
        private NodeMap nodeMap;

        private void Awake()
        {
            type = UIPanelType.MENU;
            Messenger.AddListener<NNodeMapLoaded>(OnNodeMapLoaded);
        }

        private void OnEnterPanel(NEnterPanel msg)
        {
            if (msg.type != UIPanelType.MENU) {
                return;
            }
            BackButtonManager.state = BackButtonManager.State.MENU;
            if (!splashPanel.didSplash)
            {
                splashPanel.onSplashReset.AddListener(nodeMap.ResetCamera);
                splashPanel.onSplashStart.AddListener(nodeMap.AnimateCamera);
                splashPanel.Show();
            }
            nodeMap.CameraOn();
        }

        private void OnExitPanel(NExitPanel msg)
        {
            if (msg.type != UIPanelType.MENU) {
                return;
            }
            nodeMap.CameraOff();
        }

        private void OnNodeMapLoaded(NNodeMapLoaded nmap)
        {
            Messenger.AddListener<NEnterPanel>(OnEnterPanel);
            Messenger.AddListener<NExitPanel>(OnExitPanel);
            nodeMap = nmap.nodeMap;
            nmap.go.transform.position = Vector3.up * 2000;
            pointerHandler.OnClick(nodeMap.OnClick).OnPan(nodeMap.OnPan);
        }
    }
}
