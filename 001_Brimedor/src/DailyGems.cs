/*
 * Static access to the login server's daily-gem state. Amount is 0 and Collectable is false when
 * no daily-gem data is present. Collect posts a request, and its callback raises
 * DailyGemsCollected without checking the response.
 */
using System;

public static class DailyGems
{
    public static int Amount => Singleton<LoginServer>.Instance.DailyGems?.Amount ?? 0;
    public static bool Collectable => Singleton<LoginServer>.Instance.DailyGems?.Collectable == true;
    

    public static void Collect()
    {
        var dailyGems = Singleton<LoginServer>.Instance.DailyGems;
        LoginServer.Execute("Daily/CollectGems", ServerRequest.Default, OnDailyGemsCollected);
    }



    private static void OnDailyGemsCollected(PlayerResponse playerResponse)
    {
        DailyGemsCollected?.Invoke();
    }

    public static event Action DailyGemsCollected;
}
