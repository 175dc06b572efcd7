// Stand-in for Unity's input module on UI (UnityEngine.EventSystems): the host API's Press/Release/Click on a UI object.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        static PointerEventData uiPress;
        static GameObject uiPressTarget;

        // Pointer down on target, as a press over it: the nearest object up its hierarchy with a
        // down handler gets OnPointerDown (else the one with a click handler becomes the pressed one).
        // Nothing happens on an inactive target, as no raycast would hit it.
        public static void Press(GameObject target)
        {
            uiPress = null; uiPressTarget = null;
            if (target == null || !target.activeInHierarchy) return;
            var pos = (Vector2)target.transform.position;
            var data = new PointerEventData { position = pos };
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            uiPress = data; uiPressTarget = target;
        }

        // Pointer up over the pressed target: OnPointerUp on the pressed object, then OnPointerClick
        // if that object is still the click handler over the target.
        public static void Release()
        {
            var data = uiPress; var target = uiPressTarget;
            uiPress = null; uiPressTarget = null;
            if (data == null || data.pointerPress == null) return;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (target != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == data.pointerPress)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        public static void Click(GameObject target)
        {
            Press(target);
            Release();
        }
    }
}
