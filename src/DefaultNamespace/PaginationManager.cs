/*
 * Keeps pagination indicators in step with a scroll snap: on each page change, the child at the
 * new page index is switched on and every other child off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace DefaultNamespace
{
    public class PaginationManager : MonoBehaviour

    {
        public ScrollSnap horizontalScrollSnap;
        public Transform pagination;

        void Start()
        {
            horizontalScrollSnap.onPageChange += Call;
        }

        void Call(int index)
        {
            for (int i = 0; i < pagination.childCount; ++i)
            {
                var paginationShit = pagination.GetChild(i).GetComponent<PaginationShit>();
                if (paginationShit != null)
                {
                    paginationShit.isOn = i == index;
                }
                else
                {
                    // Children lacking the indicator component are logged and skipped, not fatal.
                    Debug.LogErrorFormat(this, "Transform {0} não tem componente {1}", i, typeof(PaginationShit));
                }
            }
        }
    }
}
