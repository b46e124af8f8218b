/*
 * A gate on the node map that counts stars toward requiredStars, with its label showing how many
 * are still needed. Reaching the requirement unlocks it, either with the Unlock animation and
 * message or by hiding the animator. The gate lights its power lines and fires onOpenGate only
 * when OpenNode has also marked it opened, so the two conditions can be met in either order.
 * CamPosEvent is a serializable UnityEvent carrying a float.
 */
using SollaVik;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System;

namespace Zalvivo.NodeMenu
{
    [Serializable]
    public class CamPosEvent : UnityEvent<float>
    {
    }
    
    public class NodeGateBehaviour : MonoBehaviour
    {
        [SerializeField] private int requiredStars;
        [SerializeField] private Animator animator;
        [SerializeField] private TextMeshPro label;
        [SerializeField] private SpriteRenderer diamond;
        [SerializeField] private NodeMapColors colors;
        [SerializeField] private NodePaths powerLines;
        [SerializeField] private NodeButtonBehaviour[] gatedNodes;
        [SerializeField] private UnityEvent onOpenGate;
        private int numStars;
        private bool opened;

        void Awake()
        {
            opened = false;
            // At start the label shows the full requirement; UpdateLabel later shows the
            // remainder.
            label.text = requiredStars.ToString();
            powerLines.Init();
            CloseGate();

            // A gate requiring zero stars is complete at once and unlocks without animation.
            if (IsComplete()) Unlock(false);
        }

        public void OpenNode()
        {
            opened = true;

            if (IsComplete())
                OpenGate();
        }

        public int GetNumStars()
        {
            return numStars;
        }

        public int GetRequiredStars()
        {
            return requiredStars;
        }

        public bool CanAddStars(int count)
        {
            // Example: with requiredStars 3 and numStars 2, a count of 1 fits and a count of 2
            // does not.
            return (numStars + count <= requiredStars);
        }

        /// <summary>
        /// Sets the count outright rather than adding to it; an opened gate lights up once complete.
        /// </summary>
        public void AddStars(int count)
        {
            numStars = count;
            UpdateLabel();

            if (IsComplete())
                Unlock(false);

            if (opened && IsComplete())
                OpenGate();
        }

        public void AddStar(bool animate = true)
        {
            numStars++;
            UpdateLabel();

            if (IsComplete())
            {
                Unlock(animate);
                if (opened)
                    OpenGate();
            }
            else
            {
                // A star that does not complete the gate only plays the Impact trigger.
                animator.SetTrigger("Impact");
            }
        }

        private void UpdateLabel()
        {
            // Example: 5 required and 2 held shows "3".
            label.text = (requiredStars - numStars).ToString();
        }

        private bool IsComplete()
        {
            return numStars == requiredStars;
        }

        private void Unlock(bool animate = true)
        {
            if (animate)
            {
                animator.SetTrigger("Unlock");
                // The animated path also broadcasts an unlock-level-button message with the First
                // sequence.
                Messenger.Dispatch(new NUnlockLevelButton() { sequence = NUnlockLevelButton.UnlockSequence.First });
            }
            else
            {
                // The non-animated path just hides the animator's object, with no message.
                animator.gameObject.SetActive(false);
            }
        }

        private void OpenGate()
        {
            powerLines.Enable(colors.nodeActive);
            diamond.color = colors.nodeActive;

            onOpenGate.Invoke();
            
        }


        private void CloseGate()
        {
            powerLines.Disable(colors.nodeDeactive);
            diamond.color = colors.nodeDeactive;
        }
    }
}
