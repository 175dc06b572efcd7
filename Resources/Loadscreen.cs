using UnityEngine;

/// <summary>
/// The ten tutorial hints under "Loadscreen" that SceneLoader shows while a level loads and
/// AvailableCluesMenu pages through: each is a Canvas (the art is missing, so it is blank), named
/// by its path.
/// </summary>
public static class LoadscreenAssets
{
    static Object Hint() { return new GameObject(string.Empty, typeof(Canvas)); }

    [ResourceAsset("Loadscreen/Tutorial 1 - Kill Zombies from Behind")] static Object Hint1() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 2 - Push Box")] static Object Hint2() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 3 - Pistol")] static Object Hint3() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 4 - Use Brick")] static Object Hint4() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 5 - Double Kill")] static Object Hint5() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 6 - Holes")] static Object Hint6() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 7 - Ranged Humans")] static Object Hint7() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 8 - Zombies Kill Humans")] static Object Hint8() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 9 - Zombie stop at boxes")] static Object Hint9() { return Hint(); }
    [ResourceAsset("Loadscreen/Tutorial 10 - Double action with collectables")] static Object Hint10() { return Hint(); }
}
