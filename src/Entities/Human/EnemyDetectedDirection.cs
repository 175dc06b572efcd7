namespace Entities.Human
{
    /// <summary>
    /// Direction you can see zombie
    /// </summary>
    public enum EnemyDetectedDirection
    {
        /// <summary>
        /// Forward is zero and Left is two, matching TargetRelativeDirection, while Right is one,
        /// which there means BackToYou.
        /// </summary>
        Forward = TargetRelativeDirection.FrontToYou,
        Right = 1,
        Left = TargetRelativeDirection.Left
    }
}
