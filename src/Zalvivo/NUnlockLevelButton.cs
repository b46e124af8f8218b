namespace Zalvivo {
    public class NUnlockLevelButton : SollaVik.Message {

        /// <summary>
        /// Sequence number of the level button to unlock.
        /// </summary>
        public int sequence;
        public static class UnlockSequence { public const int First = 0; }
    }
}
