/*
 * Claims promo codes from the server. UnlockPromoCode marks the service busy and starts a
 * ClaimCode request with the code. Its callback grants gold, raises Success or Error, and then
 * clears the busy flag. PromoCodePopup listens to these events.
 */
using System;
using Brimedor;
using TrollsModel;
using UnityEngine;

public class PromoCodeService : ServiceSingleton<PromoCodeService>
{
    public event Action<bool> IsBusyChanged;
    [NonSerialized]
    private bool isBusy;
    public bool IsBusy
    {
        get { return isBusy; }
        // Every assignment raises IsBusyChanged, even when the value does not change.
        set
        {
            isBusy = value;
            if (IsBusyChanged != null)
            {
                IsBusyChanged(value);
            }
        }
    }

    public event Action<string> Error;
    public event Action<PromoCodeResponse> Success;

    public void UnlockPromoCode(string value)
    {
        IsBusy = true;
        StartCoroutine(RestTools.Get<PromoCodeResponse>("ClaimCode?Code=" + value , PromoCodeReceived));
    }

    private void PromoCodeReceived(string error, PromoCodeResponse response)
    {
        // Success needs both an empty error and a response. A null response with no error raises
        // Error with that empty string.
        if (string.IsNullOrEmpty(error) && response != null)
        {
            Unlock(response);
            if (Success != null)
            {
                Success(response);
            }
        }
        else
        {
            if (Error != null)
            {
                Error(error);
            }
        }

        // Cleared only after the Success or Error listeners have run.
        IsBusy = false;
    }

    private void Unlock(PromoCodeResponse response)
    {
        UnlockGold(response);
        UnlockStages(response);
    }

    public bool UnlockGold(PromoCodeResponse response)
    {
        // Zero or negative gold grants nothing and returns false.
        if (response.Gold > 0)
        {
            GameProgress.Instance.Gold.UpdateValueAndApparentDelta(response.Gold);
            return true;
        }

        return false;
    }
    public bool UnlockStages(PromoCodeResponse response)
    {
        Log.Error("PromoCode", ErrorCode.NotImplemented, "Not implemented.", this);
        return false;
    }
}
