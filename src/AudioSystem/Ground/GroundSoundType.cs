/*
 * Surface categories for ground sounds; Default is value 0, so an unassigned field reads as
 * Default.
 */
namespace AudioSystem.Ground
{
    public enum GroundSoundType
    {
        Default,
        Grass,
        Metal,
        Concrete
    }
}
