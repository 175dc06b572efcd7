/*
 * Polled once per frame as a Zenject tickable, it reduces the first touch, or else the left mouse
 * button, to a begin, update or end state and keeps the last screen position for other code to
 * read.
 */
using Zenject;
using UnityEngine;

public class InputService : ITickable
{
    public enum State
    {
        None,
        Begin,
        Update,
        End
    }

    public State state { get; private set; }
    public Vector2 lastSceenPos { get; private set; }

    public void Tick()
    {
        // Lógica para dispositivos touch
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    state = State.Begin;
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    state = State.Update;
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    state = State.End;
                    break;
                default:
                    state = State.None;
                    break;
            }

            lastSceenPos = touch.position;
        }
        // Lógica para dispositivos desktop
        else if (Input.GetMouseButtonDown(0))
        {
            state = State.Begin;
            lastSceenPos = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            state = State.Update;
            lastSceenPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            state = State.End;
            lastSceenPos = Input.mousePosition;
        }
        else
        {
            // With no input, lastSceenPos keeps its previous value.
            state = State.None;
        }
    }
}
