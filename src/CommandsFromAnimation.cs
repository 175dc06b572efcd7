/*
 * Splits each string passed to Command on spaces and raises the words as an event. Callers can ask
 * for an observable keyed by the first word, matched case-insensitively, which emits the remaining
 * words.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class CommandsFromAnimation : MonoBehaviour
{
    public event Action<string[]> OnCommandReceived;

    private void Command(string rawArgs)
    {
        // For example, "play door 2" becomes {"play","door","2"}, and an observable for "PLAY"
        // then emits {"door","2"}.
        string[] args = rawArgs.Split(' ');

        if(OnCommandReceived != null)
            OnCommandReceived.Invoke(args);
    }


    public IObservable<string[]> On(string command)
    {
        return OnCommandReceivedAsObservable(command);
    }
    public IObservable<string[]> OnCommandReceivedAsObservable(string command)
    {
        return Observable.FromEvent<string[]>
            (
                e => OnCommandReceived += e,
                e => OnCommandReceived -= e
            )
            .Where(args =>
            {
                return System.String.Equals(args[0], command, StringComparison.InvariantCultureIgnoreCase);
            })
            .Select(args => args.Skip(1).ToArray());
    }
}
