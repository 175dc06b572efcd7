/*
 * Parameterless callback signature for notifying that the player has been detected.
 */
namespace Entities.Human
{
    public delegate void OnDetectPlayerDelegate();
}
