/*
 * Zenject signal that carries the two enemies of a double kill, packed into a DoubleKillData
 * payload.
 */
using Zenject;

public class DoubleKillSignal : Signal<DoubleKillSignal, DoubleKillData> { }

public struct DoubleKillData 
{
    public IEnemy firstEnemy;
    public IEnemy secondEnemy;

    public DoubleKillData(IEnemy firstEnemy, IEnemy secondEnemy)
    {
        this.firstEnemy = firstEnemy;
        this.secondEnemy = secondEnemy;
    }
}
