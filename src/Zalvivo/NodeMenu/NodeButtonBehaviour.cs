/*
 * A map node for one level that shows the level's number, colours itself by state, and dispatches
 * a load-level message when clicked unless it is closed. NNodeMapLoaded supplies the shared star
 * pools, gates and star animator, and NSetupComplete supplies save data. Both are needed before
 * stars can be spawned, and GetScoreForLevel returns -1 until save data arrives. When the menu
 * panel is entered, it spawns stars for any newly earned score and assigns each new star to a gate
 * with room. It then passes those gate targets to the star animation and marks the node complete
 * if it has a score.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using SollaVik;
using TMPro;
using Utils;
using Zalvivo.UI;
using Zalvivo.Managers;
using Zalvivo.Utils;
using Zalvivo.Helpers;

namespace Zalvivo.NodeMenu
{
    public class NodeButtonBehaviour : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Chosen in the inspector from the names of the TextAssets under Resources/Levels, as
        /// listed by GetLevelIDs.
        /// </summary>
        [StringList("GetLevelIDs")] [SerializeField] private string level;
        [SerializeField] private bool defaultToOpen;
        [SerializeField] private bool isPuzzle;
        [SerializeField] private Transform puzzleParent;
        [SerializeField] private TextMeshPro levelText;
        [SerializeField] private SpriteRenderer button;
        [SerializeField] private NodeMapColors colors;
        [SerializeField] private NodePaths powerLines;
        [SerializeField] private UnityEvent onCompleteNode;
        [SerializeField] private float starsDistance = 1;
        /// <summary>
        /// Angular spacing in degrees between neighbouring stars around the node.
        /// </summary>
        [SerializeField, Range(0, 360)] private float starsAngle = 15;
        /// <summary>
        /// Number of stars already placed, so later calls to SpawnStars add only the difference.
        /// </summary>
        private int numStars;
        private NodeMapPools pools;
        private NodeMapGates gates;
        private NodeStarAnim anim;
        private NodeState state;
        private CLoadLevel mLoadLevel;
        private NGUIButtonClick mClickSound;
        private GameObject[] stars;
        private NodeGateBehaviour[] gateTargets;
        private SaveDataManager saveData;
        
        string[] GetLevelIDs()
        {
            return Resources.LoadAll<TextAsset>("Levels")
                                    .Select(x => x.name)
                                    .ToArray();
        }
        
        void Awake()
        {
            Messenger.AddListener<NNodeMapLoaded>(OnNodeMapLoaded);
            Messenger.AddListener<NEnterPanel>(OnEnterPanel);
            Messenger.AddListener<NSetupComplete>(OnSetupComplete);
            // A single message instance is reused; its levelName is set on each click.
            mLoadLevel = new CLoadLevel(string.Empty);
            mClickSound = new NGUIButtonClick();
            powerLines.Init();
            levelText.text = LevelHelper.GetNumber(level).ToString();
            numStars = 0;
            // Room for three stars and three gate targets, which SpawnStars and OnEnterPanel fill
            // by index.
            stars = new GameObject[3];
            gateTargets = new NodeGateBehaviour[3];
            if (defaultToOpen)
            {
                state = NodeState.Open;
                button.color = colors.nodeActive;
                levelText.color = colors.labelActive;
            }
            else
            {
                state = NodeState.Closed;
                button.color = colors.nodeDeactive;
                levelText.color = colors.labelDeactive;
            }
            // Power lines start dark even for default-open nodes; they are lit only when the node
            // becomes complete.
            powerLines.Disable(colors.nodeDeactive);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Messenger.Dispatch(mClickSound);
            // The click sound is dispatched even for a closed node, but no level loads.
            if (state == NodeState.Closed) return;
            mLoadLevel.levelName = level;

            Messenger.Dispatch(mLoadLevel);
        }

        public void OpenNode()
        {
            state = NodeState.Open;
            // Any best score above zero, meaning at least one star, counts as complete.
            if (GetScoreForLevel() > 0)
            {
                state = NodeState.Complete;
                powerLines.Enable(colors.nodeActive);
            }
            SetColors(state);
        }
        
        private void OnSetupComplete(NSetupComplete setup)
        {
            saveData = setup.modules.saveData;
            // -1 without save data, 0 for an unplayed level, otherwise the best star count.
            int completed = GetScoreForLevel();

            if (completed > 0)
            {
                onCompleteNode.Invoke();
            }
            // Stars placed here are not animated to gates, but numStars records them so
            // OnEnterPanel later spawns only new ones.
            int spawned = SpawnStars(completed);

            if (spawned > 0)
            {
                state = NodeState.Complete;
                powerLines.Enable(colors.nodeActive);
            }
            SetColors(state);
        }

        private void OnNodeMapLoaded(NNodeMapLoaded nmap)
        {
            pools = nmap.pools;
            gates = nmap.gates;
            anim = nmap.anim;
            if (isPuzzle)
            {
                pools.SpawnPuzzle(puzzleParent);
            }
        }

        private void OnEnterPanel(NEnterPanel panel)
        {
            if (panel.type != UIPanelType.MENU) return;
            int completed = GetScoreForLevel();
            int spawned = SpawnStars(completed);

            // One more than the number of stars already aimed at the current gate; CanAddStars
            // checks the gate's own stars plus this count. Example: a gate needs 2 and holds 1.
            // The first star tests 1+1=2 and fits. The second tests 1+2=3, which fails, so the
            // current gate advances and the count restarts at 1 for the next gate.
            int requiredStars = 1;
            int idx = 0;
            
            for (int i = 0; i < spawned; i++)
            {
                NodeGateBehaviour gate = null;
                // A star with no gate available is skipped and gets no target.
                if (!gates.GetNextGate(out gate)) continue;
                if (gate.CanAddStars(requiredStars))
                {
                    gateTargets[idx] = gate;
                    requiredStars++; idx++;
                }
                else
                {
                    gates.UpdateCurGate();
                    requiredStars = 1;
                    if (!gates.GetNextGate(out gate)) continue;
                    if (gate.CanAddStars(requiredStars))
                    {
                        gateTargets[idx] = gate;
                        requiredStars++; idx++;
                    }
                }
            }

            // idx is the number of targets filled; only those are animated.
            anim.AnimateStars(transform.position, gateTargets, idx);

            if (completed > 0)
            {
                state = NodeState.Complete;
                powerLines.Enable(colors.nodeActive);
                onCompleteNode.Invoke();
            }
            SetColors(state);
        }

        private int SpawnStars(int score)
        {
            int missing = 0;
            // missing is the score minus stars already placed, never negative, so a score of -1 or
            // 0 spawns nothing.
            int previous = numStars;
            if (score > previous)
            {
                missing = score - previous;
            }

            for (int i = 0; i < missing; i++)
            {
                // New stars go after the existing ones in the array.
                stars[numStars + i] = pools.SpawnStar(transform);
            }
            
            if (missing > 0)
            {
                previous += missing;
                // initAngle is half the total spread, negated. Example: three stars at 15 degrees
                // give initAngle -15 and per-star angles 0, 15 and 30.
                float initAngle = (previous-1)*starsAngle*-0.5f;
                // Every star is repositioned, not just the new ones, so the fan is laid out again
                // for the new count.
                for (int i = 0; i < previous; i++)
                {
                    float angle = starsAngle * i;
                    stars[i].transform.localPosition = CircleUtil.GetCoord(angle, initAngle, starsDistance);
                }
            }
            numStars += missing;

            return missing;
        }

        private void SetColors(NodeState nodeState)
        {
            // Closed has no case here, so it keeps the colours set in Awake.
            switch (nodeState)
            {
                case NodeState.Open:
                    button.color = colors.nodeUnplayed;
                    levelText.color = colors.labelUnplayed;
                    break;
                case NodeState.Complete:
                    button.color = colors.nodeActive;
                    levelText.color = colors.labelActive;
                    break;
            }
        }

        private int GetScoreForLevel()
        {
            return saveData != null ? saveData.GetLevelScore(level).best.stars : -1;
        }

        void OnDrawGizmos()
        {
            if (isPuzzle)
            {
                // Editor-only icons mark puzzle nodes and nodes that start open.
                Gizmos.DrawIcon(puzzleParent.position, "PuzzlePiece.png", true);
            }
            if (defaultToOpen)
            {
                Gizmos.DrawIcon(transform.position + Vector3.up*1.5f, "DefaultToOpen.png", true);
            }
        }
    }
}
