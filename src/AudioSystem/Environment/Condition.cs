/*
 * Serializable predicates that report whether a scene state holds, combinable through And and Or
 * nodes that each wrap two child conditions. Each leaf combines a bool flag with a live search of
 * the scene.
 */
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using Entities;

namespace AudioSystem.Environment
{
    [System.Serializable]
    public abstract class Condition
    {
        public abstract bool IsValid();
    }

    public class ZombieCondition : Condition
    {
        public bool hasZombieAlive;

        public override bool IsValid()
        {
            // The search runs on every call, even when hasZombieAlive is false, because it is
            // evaluated before the flag.
            var hasAlive = Object.FindObjectsOfType<Zombie>().Any(zombie => !zombie.isDead);
            return hasZombieAlive && hasAlive;
        }
}

    public class RavenCondition : Condition
    {
        public bool hasRavenOnScene;

        public override bool IsValid()
        {
            // The flag is checked first, so the scene search runs only when it is true; the found
            // Raven converts to bool through Unity's object check.
            return hasRavenOnScene && Object.FindObjectOfType<Raven>();
        }
    }

    public class AndCondition : Condition
    {
        public Condition a;
        public Condition b;

        public override bool IsValid()
        {
            // If either child is missing, the And is false.
            if (a != null && b != null)
                return a.IsValid() && b.IsValid();
            return false;
        }
    }

    public class OrCondition : Condition
    {
        public Condition a;
        public Condition b;

        public override bool IsValid()
        {
            // If either child is missing, the Or is true; when the first child is valid the second
            // is not evaluated.
            if (a != null && b != null)
                return a.IsValid() || b.IsValid();
            return true;
        }
    }
}
