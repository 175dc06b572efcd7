/*
 * Where a target lies relative to a viewer: front, back, left or right.
 */
namespace Entities.Human
{
    public enum TargetRelativeDirection
    {
        FrontToYou,
        BackToYou,
        Left,
        Right
    }
}
