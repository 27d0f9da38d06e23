/*
 * Shows one currency's amount through an animated LabelCounter and switches to the capped text
 * style once the amount reaches Harvest's storage limit for that currency. It refreshes when its
 * own currency changes and whenever any upgrade is collected. On enable it jumps straight to the
 * current amount.
 */
using System.Collections;
using JetBrains.Annotations;
using Brimedor.Style;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
  public class CurrencyStorageText : BehaviourExt
  {
    [SerializeField] private LabelCounter labelCounter;
    [SerializeField] private StyledText styledText;
    
    [SerializeField] private TextStyleSetting uncappedStyle;
    [SerializeField] private TextStyleSetting cappedStyle;
    [SerializeField] private Currency currency;
    
    private TextStyleSetting currentSetting;

    [UsedImplicitly]
    public IEnumerator Start()
    {
      yield return new WaitForRulesAndProgress();
      if (GameProgress.IsLoaded && Rules.IsLoaded)
      {
        OnCurrencyChanged(currency, Currencies.Get(currency));
      }
    }

    [UsedImplicitly]
    public void OnEnable()
    {
      // Removing the handler before adding it keeps a single subscription if OnEnable runs again
      // without OnDisable.
      Currencies.CurrencyChanged -= OnCurrencyChanged;
      Currencies.CurrencyChanged += OnCurrencyChanged;
      Upgrades.UpgradeCollected -= UpdateCurrency;
      Upgrades.UpgradeCollected += UpdateCurrency;
      if (GameProgress.IsLoaded && Rules.IsLoaded)
      {
        UpdateLabelCounter(Currencies.Get(currency), true);
      }
    }

    [UsedImplicitly]
    public void OnDisable()
    {
      Currencies.CurrencyChanged -= OnCurrencyChanged;
      Upgrades.UpgradeCollected -= UpdateCurrency;
    }

    private void UpdateCurrency(Upgrade obj)
    {
      // Re-reads the amount so the style is checked again against the storage limit after a
      // collect.
      UpdateLabelCounter(Currencies.Get(currency), false);
    }

    private void OnCurrencyChanged(Currency changedCurrency, int amount)
    {
      if (changedCurrency == currency)
      {
        UpdateLabelCounter(amount, false);
      }
    }

    private void UpdateLabelCounter(int amount, bool immediate)
    {
      // Does nothing until a Harvest instance exists, since the storage limit comes from it.
      if (!Harvest.HasInstance())
      {
        return;
      }

      var harvestStorage = Harvest.Instance.Storage(currency);
      // Reaching the limit exactly counts as capped, so 500 of 500 storage shows the capped style.
      styledText.TextStyleSetting = amount >= harvestStorage ? cappedStyle : uncappedStyle;
      
      labelCounter.TargetValue = amount;
      labelCounter.Jump = immediate;
    }
  }
}
