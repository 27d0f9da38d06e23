/*
 * Carries the missing currency amount and an optional Success callback into the dialog.
 */
namespace Brimedor.Village
{
	using System;
	using TrollsModel;
	
	public class MissingCurrencyContext
	{
		public CurrencyValue CurrencyValue { get; set; }

		public Action Success { get; set; }
	}
}
