/*
 * Choice made when leaving: none, quit or continue.
 */
namespace Services
{
    public enum QuitReason
    {
        None,
        Quit, 
        Continue
    }
}
