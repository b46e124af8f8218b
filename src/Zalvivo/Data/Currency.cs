/*
 * Holds an amount of one currency type and dispatches NCurrencyUpdated with both values after
 * every assignment to either property, even one that does not change the value.
 */
using FullSerializer;
using FullInspector;
using SollaVik;
using UnityEngine;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class Currency
  {
    private CurrencyType _type;
    private int _amount;

    private void Notify()
    {
      Messenger.Dispatch(new NCurrencyUpdated() {type = _type, amount = _amount});
    }

    /// <summary>
    /// Currency type
    /// </summary>
    [SerializeField, ShowInInspector]
    public CurrencyType type
    {
      get { return _type; }
      set
      {
        _type = value;
        Notify();
      }
    }

    /// <summary>
    /// Amount of currency
    /// </summary>
    [ShowInInspector, SerializeField]
    public int amount
    {
      get { return _amount; }
      set
      {
        // Clamping to [0, value] turns any negative amount into 0 (for example, -5 becomes 0) and
        // leaves non-negative amounts as they are.
        _amount = Mathf.Clamp(value, 0, value);
        Notify();
      }
    }
  }
}
