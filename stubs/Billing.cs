// Stand-in for the phone's in-app billing store: no store can be had here, so every purchase is
// answered unpaid; only a test's own call to PayForTest makes it pay.
using System;

public static class Billing
{
    private static bool pays;

    public static void PayForTest(bool paid)
    {
        pays = paid;
    }

    /// <summary>Answers with the item id and whether it was paid.</summary>
    public static void Purchase(string itemId, Action<string, bool> onResult)
    {
        Console.WriteLine("[store] " + itemId + (pays ? " paid" : " not paid"));
        onResult(itemId, pays);
    }
}
