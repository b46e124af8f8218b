/*
 * Definition of an entity that both consumes and produces. It carries a consumer's
 * min/max/percentage trio and a producer's trio side by side, and each pair of bounds keeps min at
 * or below max. Setters invoke OnConsumptionChanged or OnProductionChanged. Unlike the other
 * definitions, Type is stored exactly as given with no base kind forced, and the percentages are
 * clamped but not rounded.
 */
using Zalvivo.Interfaces;
using FullSerializer;
using FullInspector;
using UnityEngine;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class SwedenDefinition : BaseDefinition
  {
    public System.Action OnConsumptionChanged;
    public System.Action OnProductionChanged;
    /// <summary>
    /// Both callbacks start as empty delegates so the setters can invoke them without a null check.
    /// </summary>
    public SwedenDefinition()
    {
      OnConsumptionChanged = () => {};
      OnProductionChanged = () => {};
    }

    public override IGameEntityDefinition Clone()
    {
      SwedenDefinition c = new SwedenDefinition();
      // Within each pair, max is set before min. A fresh instance has both bounds at 0, so setting
      // min first would clamp it to 0.
      c.MaxConsumption = MaxConsumption;
      c.MinConsumption = MinConsumption;
      c.UseWeather = UseWeather;
      c.ConsumptionPercentage = ConsumptionPercentage;
      c.MaxProduction = MaxProduction;
      c.MinProduction = MinProduction;
      c.UserEditable = UserEditable;
      c.ProductionPercentage = ProductionPercentage;
      CloneInTo(c);
      return c;
    }

    /// <summary>
    /// The getter and setter both pass straight through to the base, so any mix of bits is kept,
    /// including SWEDEN or none.
    /// </summary>
    public override EntityType Type
    {
      get
      {
        return base.Type;
      }
      set
      {
        base.Type = value;
      }
    }
    #region consumption
    [HideInInspector, SerializeField]
    private float _consumptionPercentage;
    [HideInInspector, SerializeField]
    private float _minConsumption;
    [SerializeField, HideInInspector]
    private float _maxConsumption;

    /// <summary>
    /// Maximum consumption for this definition
    /// </summary>
    [InspectorHeader("Consumption"), ShowInInspector]
    public float MaxConsumption
    {
      get { return _maxConsumption; }
      set
      {
        _maxConsumption = Mathf.Max(value, MinConsumption);
        OnConsumptionChanged();
      }
    }

    /// <summary>
    /// Minimum consumption for this definition
    /// </summary>
    [ShowInInspector]
    public float MinConsumption
    {
      get { return _minConsumption; }
      set
      {
        _minConsumption = Mathf.Min(value, MaxConsumption);
        OnConsumptionChanged();
      }
    }

    /// <summary>
    /// Will the consumer use weather to control consumption
    /// </summary>
    [ShowInInspector, SerializeField]
    public bool UseWeather { get; set; }

    /// <summary>
    /// How much will this consumer consume (if weather can't be used)
    /// </summary>
    [ShowInInspector, InspectorHideIf("UseWeather")]
    public float ConsumptionPercentage
    {
      get { return _consumptionPercentage; }
      set
      {
        // Clamped to 0..1 only, so 0.456 stays 0.456.
        _consumptionPercentage = Mathf.Clamp01(value);
        OnConsumptionChanged();
      }
    }

    /// <summary>
    /// Final consumption after consumption percentage is calculated
    /// </summary>
    [ShowInInspector]
    public float Consumption
    {
      // Zero while off. Otherwise min 2, max 8 and percentage 0.5 give 5, with no rounding step.
      get { return !On ? 0f : Mathf.Lerp(MinConsumption, MaxConsumption, _consumptionPercentage); }
    }
    #endregion

    #region production
    [ShowInInspector, InspectorHeader("Production")]
    public float MaxProduction
    {
      get { return _maxProduction; }
      set
      {
        // Same bound rule as consumption: with min 5, setting max to 3 stores 5.
        _maxProduction = Mathf.Max(value, MinProduction);
        OnProductionChanged();
      }
    }

    [ShowInInspector]
    public float MinProduction
    {
      get { return _minProduction; }
      set
      {
        _minProduction = Mathf.Min(value, MaxProduction);
        OnProductionChanged();
      }
    }

    [ShowInInspector, SerializeField]
    public bool UserEditable { get; set; }

    [InspectorShowIf("UserEditable"), ShowInInspector]
    public float ProductionPercentage
    {
      get { return _productionPercentage; }
      set
      {
        _productionPercentage = Mathf.Clamp01(value);
        OnProductionChanged();
      }
    }

    [ShowInInspector]
    public float ActualProduction { get; set; }

    [ShowInInspector]
    public float Production { get { return On ? PotentialProduction : 0; } }

    /// <summary>
    /// Production uses this value only while the entity is on. ActualProduction is a separate plain
    /// value that Clone does not copy.
    /// </summary>
    [ShowInInspector]
    public float PotentialProduction { get { return Mathf.Lerp(MinProduction, MaxProduction, ProductionPercentage); } }
    [HideInInspector, SerializeField]
    private float _productionPercentage;
    [SerializeField, HideInInspector]
    private float _maxProduction;
    [HideInInspector, SerializeField]
    private float _minProduction;
    #endregion
  }
}
