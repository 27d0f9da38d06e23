/*
 * Serializable purchase kinds: consumable or non-consumable.
 */
using System;

[Serializable]
public enum PurchaseType
{
	Consumable,
	NonConsumable
}
