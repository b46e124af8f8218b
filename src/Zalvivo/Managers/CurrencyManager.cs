/*
 * Keeps the currency amounts of the loaded level and serves currency messages. On load it
 * registers callbacks that broadcast NCurrencyUpdated and broadcasts each current amount. It then
 * sets the build size from the first currency that has a positive amount. Add and spend commands
 * and amount queries all find the currency by type in the loaded level.
 */
using Zalvivo;
using SollaVik;
using Zalvivo.Data;

namespace Zalvivo.Managers
{
	public class CurrencyManager
	{
		private Level level;
    
		public CurrencyManager()
		{
			Messenger.AddListener<NLevelUnloading>(OnUnloadLevel);
			Messenger.AddListener<NLevelLoading>(OnLevelLoaded);
			Messenger.AddListener<QCurrencyAvailable>(OnCurrencyAvailable);
			Messenger.AddListener<CUpdateCurrency>(OnUpdateCurrency);
		}

		private void OnUnloadLevel(NLevelUnloading msg)
		{
			if (level == null)
			{
				return;
			}
			// The level reference is kept after this point; only the callbacks are removed.
			level.levelData.currencies.ClearCallbacks();
		}

		private void OnLevelLoaded(NLevelLoading msg)
		{
			level = msg.level;
			level.levelData.currencies.SetAddCallback(Message).SetChangeCallback(Message).SetRemoveCallback(Message)
				.Each(Message);
			ToggleButtons();
		}

		private void OnUpdateCurrency(CUpdateCurrency msg)
		{
			if (msg.mode == GenericStatus.SPEND)
			{
				Spend(msg.type, msg.amount);
			}
			// A mode other than SPEND or ADD does nothing.
			if (msg.mode == GenericStatus.ADD)
			{
				Add(msg.type, msg.amount);
			}
		}
    
		private void OnCurrencyAvailable(QCurrencyAvailable msg)
		{
			Currency currency;
			if (!Get(msg.type, out currency))
			{
				// For an unknown type the query's amount is left unchanged.
				return;
			}
			msg.amount = currency.amount;
		}

		private void Add(CurrencyType type, int amount)
		{
			Currency currency;
			if (!Get(type, out currency))
			{
				return;
			}
			currency.amount += amount;
		}

		private void Spend(CurrencyType type, int amount)
		{
			Currency currency;
			if (!Get(type, out currency))
			{
				return;
			}
			// A spend that exceeds the balance is ignored without any partial deduction: with 5
			// available, spending 7 leaves 5.
			if (!CanAfford(currency, amount))
			{
				return;
			}
			currency.amount -= amount;
		}

		private bool CanAfford(Currency currency, int amount)
		{
			return currency != null ? currency.amount >= amount : false;
		}

		private void Message(Currency currency)
		{
			Messenger.Dispatch(new NCurrencyUpdated { type = currency.type, amount = currency.amount });
		}

		private bool Get(CurrencyType type, out Currency currency)
		{
			// The first currency of a matching type wins. A later entry of the same type is never
			// found.
			foreach (Currency c in level.levelData.currencies)
			{
				if (c.type != type)
				{
					continue;
				}
				currency = c;
				return true;
			}
			currency = null;
			return false;
		}

		private void ToggleButtons()
		{
			foreach (Currency currency in level.levelData.currencies)
			{
				if (currency.amount <= 0)
				{
					continue;
				}
				// Only the first currency with a positive amount sets the size; the return stops
				// the loop.
				Messenger.Dispatch(new CSetEntityBuildSize { size = currency.type.GetEntitySize()});
				return;
			}
		}
	}
}
