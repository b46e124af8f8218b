namespace Zalvivo {
    public class NUnlockLevelButton : SollaVik.Message {

        /// <summary>
        /// Sequence number of the level button to unlock.
        /// </summary>
        public int sequence;

        /// <summary>
        /// Sequence numbers of the level buttons.
        /// </summary>
        public static class UnlockSequence {
            public const int First = 0;
        }
    }
}
