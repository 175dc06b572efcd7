/*
 * Predicts a ranged human's state one turn ahead. The base class advances the saved previous-turn
 * snapshot by the loop returned from GetPreviousLoop, and the detector is then run from that
 * predicted position and facing to see whether the player would be spotted.
 */
namespace Entities.Human.SkipTurn {
    public class HumanRangedSkipTurn : HumanSkipTurn_Base {
        public HumanRanged human { get; private set; }

        public void Contruct() {
            human = GetComponent<HumanRanged>();
        }

        protected override void Awake() {
            base.Awake();
            human = GetComponent<HumanRanged>();
        }

        public override SkipTurnData CalculateNextTurn() {
            // A default struct has all flags false and null entity and player references, so these
            // stay unset unless detection fills them.
            var data = new SkipTurnData();
            // This must run before detection, because detection reads the position and forward
            // that CalculateBrainLoop writes into data.
            CalculateBrainLoop(human.brainLoop.GetPreviousLoop(), ref data);
            CalculatePlayerDetection(ref data);
            return data;
        }

        public void CalculatePlayerDetection(ref SkipTurnData skipTurnData) {
            var detector = human.GetComponent<Detector>();
            // Detection is cast from the predicted position and facing passed in, not from the
            // object's current transform.
            var player = detector.DetectWithoutTransform<Player>(skipTurnData.position, skipTurnData.forward);

            if (player != null) {
                skipTurnData.playerHasDetected = true;
                skipTurnData.playerInstance = player;
                // For this ranged human, any detection also marks the player to be killed.
                skipTurnData.shouldKillPlayer = true;
            }
        }
    }
}
