/*
 * Serializable inspector pairing of a currency with its prefab, exposed through read-write
 * properties.
 */
using System;
using Brimedor.Style;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village
{
  [Serializable]
  public class CurrencyPrefab
  {
    [SerializeField] private GameObject prefab;
    [SerializeField] private Currency currency;

    public Currency Currency
    {
      get { return currency; }
      set { currency = value; }
    }

    public GameObject Prefab
    {
      get { return prefab; }
      set { prefab = value; }
    }
  }
}
