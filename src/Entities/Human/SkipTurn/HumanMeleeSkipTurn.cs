/*
 * Predicts a melee human's end-of-turn pose without animating it and writes it into a
 * SkipTurnData. An alert human seeks toward its last detected player point, trying three cases in
 * order: the player seen straight ahead from prevTurnData, a player beside the path, then the free
 * path itself. WillBeInteruptedOnTheWay gates each case: it walks the path one unit at a time and,
 * on a hole, a blocking object or a threatening zombie, writes the stopping pose into the data. A
 * human that is not alert replays its previous brain loop, then checks detection from the
 * resulting pose. The human and detector components are fetched on first use and cached.
 */
namespace Entities.Human.SkipTurn {
    using System;
    using Interactables;
    using Sirenix.OdinInspector;
    using UnityEngine;

    public class HumanMeleeSkipTurn : HumanSkipTurn_Base {
        /// <summary>
        /// Turns the Log messages on or off.
        /// </summary>
        [SerializeField] private bool enableLog;

        private HumanMelee m_human;
        private Detector m_detector;

        /// <summary>
        /// Unity's overloaded null test also refetches when the cached component was destroyed.
        /// </summary>
        public HumanMelee human =>
            m_human == null
                ? m_human = GetComponent<HumanMelee>()
                : m_human;

        public Detector detector =>
            m_detector == null
                ? m_detector = GetComponent<Detector>()
                : m_detector;

        public override SkipTurnData CalculateNextTurn() {
            var data = new SkipTurnData();
            if (human.inAlert) {
                CalculateSeekTurn(ref data);
            }
            else {
                // Replays the previous loop into data, then looks for the player from the pose
                // that loop produced.
                CalculateBrainLoop(human.brainLoop.GetPreviousLoop(), ref data);
                CalculateAfterTurnDetection(ref data);
            }

            return data;
        }

        private void CalculateSeekTurn(ref SkipTurnData data) {
            var playerInstance = detector.DetectWithoutTransform<Player>(prevTurnData.position, prevTurnData.forward);
            // houve detecção pela forward
            if (playerInstance != null) {
                var from = human.position;
                var to = playerInstance.position;
                var towardsPlayer = (to - from).normalized;

                // The check stops one unit short of the player so the human ends up adjacent. For
                // example, from (0,0,0) toward a player at (0,0,4), it checks the path up to
                // (0,0,3).
                if (!WillBeInteruptedOnTheWay(from, to - towardsPlayer, ref data)) {
                    data.playerInstance = playerInstance;
                    data.shouldKillPlayer = true;
                    data.playerHasDetected = true;
                    // Places the human one step behind the player along its previous facing,
                    // keeping that facing.
                    data.position = playerInstance.position - prevTurnData.forward;
                    data.eulerAngles = prevTurnData.eulerAngles;
                    Log("Skip Turn: Detected on forward");
                }
            }
            // ouve detecção no caminho até o ultimo detec
            else if (TryFindPlayerOnTheWay(prevTurnData.position, human.playerLastDetectedPoint, out var foundPoint, out playerInstance, out var yAngle)) {
                if (!WillBeInteruptedOnTheWay(human.position, human.playerLastDetectedPoint, ref data)) {
                    data.playerInstance = playerInstance;
                    data.shouldKillPlayer = true;
                    data.playerHasDetected = true;
                    data.position = foundPoint;
                    // Turns the previous facing by yAngle, -90 for a player found on the left and
                    // 90 for one on the right.
                    data.eulerAngles = (Quaternion.AngleAxis(yAngle, Vector3.up) * Quaternion.Euler(prevTurnData.eulerAngles)).eulerAngles;
                    Log($"Skip Turn: Detected on way at {foundPoint}");
                }
            }
            // Caminho até a ultima posição detectada está livre
            else if (!WillBeInteruptedOnTheWay(human.position, human.playerLastDetectedPoint, ref data)) {
                // Looks sideways from the last detected point with unlimited range, relative to
                // the previous facing.
                var playerOnLeft = detector.DetectWithoutTransform<Player>(Direction.Left, Mathf.Infinity, human.playerLastDetectedPoint, prevTurnData.forward);
                var playerOnRight = detector.DetectWithoutTransform<Player>(Direction.Right, Mathf.Infinity, human.playerLastDetectedPoint, prevTurnData.forward);
                if (playerOnLeft || playerOnRight) {
                    // When both sides hold a player, the left one is taken.
                    playerInstance = playerOnLeft ?? playerOnRight;
                    var turnAngle = playerInstance == playerOnLeft ? -90 : 90;
                    data.playerHasDetected = true;
                    data.playerInstance = playerInstance;
                    data.position = human.playerLastDetectedPoint;
                    data.meleeNextSeekPoint = playerInstance.position;
                    
                    // Kills only a player on an adjacent tile: a distance of 1 qualifies, a
                    // distance of 2 does not.
                    data.shouldKillPlayer = Vector3.Distance(playerInstance.position, human.playerLastDetectedPoint) <= 1.1f;
                    
                    data.eulerAngles = (Quaternion.AngleAxis(turnAngle, Vector3.up) * Quaternion.Euler(prevTurnData.eulerAngles)).eulerAngles;
                    Log($"Skip Turn: Detected at {(turnAngle == 90 ? "right" : "left")}");
                }
                else {
                    // Nobody found: the human ends at the last detected point, keeping its facing.
                    data.position = human.playerLastDetectedPoint;
                    data.eulerAngles = prevTurnData.eulerAngles;
                }
            }
        }

        /// <summary>
        /// Checks whole-unit steps 1 through the rounded distance, so a distance of 2.6 checks
        /// steps 1, 2 and 3. Returns true and writes the stopping pose at the first interruption. A
        /// step with no tile ends the walk as uninterrupted.
        /// </summary>
        public bool WillBeInteruptedOnTheWay(Vector3 from, Vector3 to, ref SkipTurnData data) {
            var dist = Mathf.RoundToInt(Vector3.Distance(from, to));
            var direction = (to - from).normalized;
            for (var i = 1; i <= dist; i++) {
                var point = from + (direction * i);
                var pathTile = Tile.GetTileAtPoint(point);
                if (pathTile is BreakableTile breakableTile) {
                    if (breakableTile.isFullyBreaked) {
                        // A fully broken tile stops the human one step before it along its current
                        // forward.
                        data.position = breakableTile.position - human.transform.forward;
                        data.eulerAngles = human.transform.eulerAngles;
                        data.hasHoleOnTheWay = true;
                        return true;
                    }
                    else if (breakableTile.breakSteps == 1) {
                        data.position = pathTile.position;
                        data.eulerAngles = human.transform.eulerAngles;
                        data.hasHoleOnTheWay = true;
                        return true;
                    }
                }
                if (pathTile == null) {
                    return false;
                }

                if (pathTile.TryGetObject(out IInteractable interactable) && interactable.canJoinTile == false) {
                    // Stops on the tile before the obstacle, or at the raw point when no tile is
                    // there, facing along the path.
                    var pointBeforeObstacle = point - direction;
                    data.position = Tile
                        .TryGetTileAtPoint(pointBeforeObstacle, out Tile tile)
                        ? tile.position
                        : pointBeforeObstacle;
                    data.eulerAngles = Quaternion.LookRotation(direction).eulerAngles;
                    return true;
                }

                // Side neighbours come from the human's current right, not from the path
                // direction.
                var leftNeighbor = pathTile.GetNeighborFromDirection(-human.transform.right);
                if (leftNeighbor != null && leftNeighbor.TryGetObject<global::Zombie>(out var zombieL) && ZombieWillKillMe(pathTile.position, direction, zombieL)) {
                    data.position = pathTile.position;
                    data.eulerAngles = (Quaternion.AngleAxis(-90, Vector3.up) * human.transform.rotation).eulerAngles;
                    return true;
                }

                var rightNeighbor = pathTile.GetNeighborFromDirection(human.transform.right);
                if (rightNeighbor != null && rightNeighbor.TryGetObject<global::Zombie>(out var zombieR) && ZombieWillKillMe(pathTile.position, direction, zombieR)) {
                    data.position = pathTile.position;
                    data.eulerAngles = (Quaternion.AngleAxis(90, Vector3.up) * human.transform.rotation).eulerAngles;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Eating, dead or stunned zombies, and zombies behind a wall, never count. When the
        /// zombie's current loop starts with a turn, its facing after that turn is judged instead
        /// of its present one.
        /// </summary>
        public static bool ZombieWillKillMe(Vector3 myPosition, Vector3 myForward, global::Zombie zombie) {
            if (zombie.isEating || zombie.isDead || zombie.isStunned) {
                return false;
            }

            if (Tile.HasWall(myPosition, zombie.position)) {
                return false;
            }

            if (zombie.currentBrainLoop != null && zombie.currentBrainLoop.actions[0].actionType == ZombieAction.ActionType.Turn) {
                var zombieAction = zombie.currentBrainLoop.actions[0];
                var rot = Quaternion.AngleAxis(zombieAction.angleToTurn, Vector3.up) * Quaternion.Euler(zombie.rot);
                var forward = rot * Vector3.forward;
                return ZombiePositionCanKillMe(myPosition, myForward, zombie.transform.position, forward);
            }

            return ZombiePositionCanKillMe(myPosition, myForward, zombie.transform.position, zombie.transform.forward);
        }

        /// <summary>
        /// Judges a zombie on a neighbouring tile: it threatens unless it faces directly away from
        /// the human.
        /// </summary>
        private static bool ZombiePositionCanKillMe(Vector3 myPosition, Vector3 myForward, Vector3 zombiePosition, Vector3 zombieForward) {
            var towardsZombie = (zombiePosition - myPosition).normalized;
            var cross = Vector3.Cross(towardsZombie, myForward);
            var dotCross = Vector3.Dot(cross, Vector3.up);
            // The sign of the cross product's up component tells the side: me facing (0,0,1) with
            // the zombie at (1,0,0) gives (0,-1,0), which is right.
            var zombieIsOnMyRight = dotCross < 0;
            var angle = Mathf.RoundToInt(Vector3.SignedAngle(zombieForward, myForward, Vector3.up) / 90f) * 90;
            var directionFromMe = Direction.Left;
            switch (angle) {
                case 0:
                    directionFromMe = Direction.Forward;
                    break;
                case 90:
                    directionFromMe = Direction.Left;
                    break;
                case 180:
                case -180:
                    directionFromMe = Direction.Backward;
                    break;
                case -90:
                case 270:
                    directionFromMe = Direction.Right;
                    break;
                default:
                    Debug.LogErrorFormat("Angulo não esperado: {0}", angle);
                    break;
            }

            // A zombie on my right is harmless only when it faces Right, which means away from me;
            // the left side mirrors this.
            if (zombieIsOnMyRight) {
                switch (directionFromMe) {
                    case Direction.Forward:
                    case Direction.Backward:
                    case Direction.Left:
                        return true;
                    case Direction.Right:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            switch (directionFromMe) {
                case Direction.Forward:
                case Direction.Backward:
                case Direction.Right:
                    return true;
                case Direction.Left:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Samples points at i = 0, 1, ... below the distance, starting at from itself, so a
        /// distance of 2.5 samples 0, 1 and 2. Each point looks one unit to the left and right
        /// relative to the previous facing, and the first hit returns, with left preferred. On a
        /// miss, the outputs are zero, null and the zero vector.
        /// </summary>
        public bool TryFindPlayerOnTheWay(Vector3 from, Vector3 to, out Vector3 foundPoint, out Player player, out int yAngle) {
            var dist = Vector3.Distance(from, to);
            var direction = (to - from).normalized;

            for (var i = 0; i < dist; i++) {
                var point = from + (direction * i);

                var playerLeft = detector.DetectWithoutTransform<Player>(
                    Direction.Left,
                    1,
                    point,
                    prevTurnData.forward);
                var playerRight = detector.DetectWithoutTransform<Player>(
                    Direction.Right,
                    1,
                    point,
                    prevTurnData.forward);
                if (playerLeft || playerRight) {
                    player = playerLeft ?? playerRight;
                    yAngle = player == playerLeft ? -90 : 90;
                    foundPoint = point;
                    return true;
                }
            }

            yAngle = 0;
            player = null;
            foundPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Only marks detection and the next seek point; shouldKillPlayer is left unset here.
        /// </summary>
        private void CalculateAfterTurnDetection(ref SkipTurnData data) {
            var player = detector.DetectWithoutTransform<Player>(data.position, data.forward);
            if (player) {
                data.playerHasDetected = true;
                data.playerInstance = player;
                data.meleeNextSeekPoint = player.position;
            }
        }

        private void Log(string message) {
            if (enableLog) {
                Debug.Log(message, this);
            }
        }
    }
}
