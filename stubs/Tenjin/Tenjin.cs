// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin): connects and transactions are recorded in Tenjin.Sent and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Tenjin
{
    // Host-facing: every report sent, e.g. "Connect" or "Transaction pack_1000_coins USD 1 1.99 tx1".
    public static readonly List<string> Sent = new List<string>();
    static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    static Tenjin() { Host.WorldReset += () => { Sent.Clear(); instances.Clear(); }; }

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!instances.TryGetValue(apiKey, out var t)) instances[apiKey] = t = new BaseTenjin();
        return t;
    }

    internal static void Send(string report)
    {
        Sent.Add(report);
        Console.WriteLine("[Tenjin] " + report);
    }
}

public class BaseTenjin
{
    public void Connect() => Tenjin.Send("Connect");

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
        => Tenjin.Send(string.Format(CultureInfo.InvariantCulture, "Transaction {0} {1} {2} {3} {4}", productId, currencyCode, quantity, unitPrice, transactionId));
}
