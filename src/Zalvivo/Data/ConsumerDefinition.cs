using FullSerializer;
using FullInspector;
using UnityEngine;
using Zalvivo.Interfaces;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class ConsumerDefinition : BaseDefinition
  {
    [HideInInspector, SerializeField]
    private float _consumptionPercentage;
    [HideInInspector, SerializeField]
    private float _minConsumption;
    [HideInInspector, SerializeField]
    private float _maxConsumption;

    public System.Action OnConsumptionChanged; 
    /// <summary>
    /// Set consumer type
    /// </summary>
    public override EntityType Type
    {
      get
      {
        return EntityTypeHelper.SetBaseType(base.Type, EntityType.CONSUMER);
      }

      set
      {
        base.Type = EntityTypeHelper.SetBaseType(value, EntityType.CONSUMER);
      }
    }

    /// <summary>
    /// Maximum consumption for this definition
    /// </summary>
    [InspectorHeader("Consumer")]
    [ShowInInspector]
    public float MaxConsumption
    {
      get { return _maxConsumption; }
      set
      {
        // Max never drops below Min and Min never rises above Max, so the order of assignment
        // matters.
        _maxConsumption = Mathf.Max(value, MinConsumption);
        if(OnConsumptionChanged!=null) OnConsumptionChanged(); 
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
        if(OnConsumptionChanged!=null) OnConsumptionChanged(); 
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
      get
      { 
        return _consumptionPercentage;
      }
      set
      { //This takes ConsumptionPercentage precision to 0.01f
        // Clamped to 0..1 and rounded to hundredths: 0.456 becomes 0.46 and 1.3 becomes 1.
        _consumptionPercentage = Mathf.RoundToInt( Mathf.Clamp01(value)*100 ) /100f;
        if(OnConsumptionChanged!=null) OnConsumptionChanged(); 
      }
    }

    /// <summary>
    /// Final consumption after consumption percentage is calculated
    /// </summary>
    [ShowInInspector]
    public float Consumption
    {
      get {
        // Zero when off. Otherwise the lerp is rounded to tenths, so Min 10, Max 20 and 0.46 give
        // 14.6.
        return !On 
        ? 0f 
        : Mathf.Round(Mathf.Lerp(MinConsumption, MaxConsumption, _consumptionPercentage) / .1f) * .1f; 
      }
    }  

    public override IGameEntityDefinition Clone()
    {
      ConsumerDefinition c = new ConsumerDefinition();
      // Max is set before Min. With the new object's Max still 0, setting Min first would clamp it
      // to 0.
      c.MaxConsumption = MaxConsumption;
      c.MinConsumption = MinConsumption;
      c.UseWeather = UseWeather;
      c.ConsumptionPercentage = ConsumptionPercentage;
      CloneInTo(c);
      return c;
    }
  }
}
