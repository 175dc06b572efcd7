// Stand-in for Sirenix Odin (Sirenix.OdinInspector.SerializedMonoBehaviour): a plain MonoBehaviour; the host copies every field on Instantiate.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }
}
