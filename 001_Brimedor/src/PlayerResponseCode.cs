/*
 * Serializable player response codes: none, gold storage full, or supply storage full.
 */
using System;

[Serializable]
public enum PlayerResponseCode
{
	None,
	GoldStorageFull,
	SupplyStorageFull
}
