/*
 * Dialog for entering a promo code. The OK button sends the input text to PromoCodeService. The
 * service's events then disable the buttons while it is busy, switch the label to the error text
 * on failure, or reset the label and close the dialog on success.
 */
using Brimedor;
using UnityEngine;
using UnityEngine.UI;

public class PromoCodePopup : StateDialogSingleton<PromoCodePopup>
{
    #region Inspector Stuff

    [SerializeField] private InputField input;
    [SerializeField] private Button okButton;

    [SerializeField] private Text label;
    
    public InputField Input { get { return input; } }
    
    #endregion

    #region StateDialog
    
    protected override void Initialize()
    {
        // Removing each handler before adding it keeps exactly one subscription, even when
        // Initialize runs more than once.
        Singleton<PromoCodeService>.Instance.IsBusyChanged -= InstanceOnIsBusyChanged;
        Singleton<PromoCodeService>.Instance.IsBusyChanged += InstanceOnIsBusyChanged;

        Singleton<PromoCodeService>.Instance.Error -= ErrorOccured;
        Singleton<PromoCodeService>.Instance.Error += ErrorOccured;
        Singleton<PromoCodeService>.Instance.Success -= Success;
        Singleton<PromoCodeService>.Instance.Success += Success;
    }

    public void OnEnable()
    {
        
        // The label is given a localization key, and OnLocalize is sent to its components so they
        // can turn the key into text. Every opening starts from the description text.
        label.text = "PromoCode.Description";
        label.SendMessage("OnLocalize");
    }

    private void Success(TrollsModel.PromoCodeResponse obj)
    {
        label.text = "PromoCode.Description";
        label.SendMessage("OnLocalize");
        Close();
    }

    private void ErrorOccured(string error)
    {
        label.text = "PromoCode.Error";
        label.SendMessage("OnLocalize");
    }
    #endregion

    #region private

    private void InstanceOnIsBusyChanged(bool isBusy)
    {
        // Both the close and OK buttons stay disabled while a claim request is running.
        CloseButton.Interactable = !isBusy;
        OkButton.interactable = !isBusy;
    }
    #endregion

    #region Callbacks

    public void OnOkButton()
    {
        Singleton<PromoCodeService>.Instance.UnlockPromoCode(Input.text);
    }

    private Button OkButton { get { return okButton; } set { okButton = value; } }
    #endregion
}
