/*
 * Definition of an energy producer. Its base kind is always PRODUCER, and its output is
 * interpolated between a minimum and a maximum by a percentage stored to two decimals. Setting any
 * of these three values invokes OnProductionChanged when a listener is attached.
 */
using FullSerializer;
using FullInspector;
using UnityEngine;
using Zalvivo.Interfaces;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class ProducerDefinition : BaseDefinition
  {
    [HideInInspector, SerializeField]
    private float _productionPercentage;
    [HideInInspector, SerializeField]
    private float _maxProduction;
    [HideInInspector, SerializeField]
    private float _minProduction;

    public System.Action OnProductionChanged;

    public override EntityType Type
    {
      get
      {
        return EntityTypeHelper.SetBaseType(base.Type, EntityType.PRODUCER);
      }
      set
      {
        base.Type = EntityTypeHelper.SetBaseType(value, EntityType.PRODUCER);
      }
    }

    [ShowInInspector, InspectorHeader("Producer")]
    public float MaxProduction
    {
      get { return _maxProduction; }
      set
      {
        // Max never drops below the current min, and the min setter never rises above the current
        // max. For example, with min 5, setting max to 3 stores 5.
        _maxProduction = Mathf.Max(value, MinProduction);
        if(OnProductionChanged != null) OnProductionChanged();
      }
    }

    [ShowInInspector]
    public float MinProduction
    {
      get { return _minProduction; }
      set
      {
        _minProduction = Mathf.Min(value, MaxProduction);
        if(OnProductionChanged != null) OnProductionChanged();
      }
    }

    [ShowInInspector, SerializeField]
    public bool UserEditable { get; set; }

    [ShowInInspector, InspectorShowIf("UserEditable")]
    public float ProductionPercentage
    {
      get { return _productionPercentage; }
      set
      { //This takes ProductionPercentage precision to 0.01f
        // Clamped to 0..1 and rounded to hundredths: 0.456 becomes 0.46, and 1.3 becomes 1.
        _productionPercentage = Mathf.RoundToInt(Mathf.Clamp01(value)*100)/100f;  
        if(OnProductionChanged != null) OnProductionChanged();
      }
    }


    [ShowInInspector]
    public float ActualProduction { get; set; }


    [ShowInInspector]
    public float Production { get { return On ? PotentialProduction : 0; } }


    /// <summary>
    /// Linear interpolation: min 10, max 50 and percentage 0.25 give 20. Production returns this
    /// value only while the entity is on.
    /// </summary>
    [ShowInInspector]
    public float PotentialProduction { get { return Mathf.Lerp(MinProduction, MaxProduction, ProductionPercentage); } }

    public override IGameEntityDefinition Clone()
    {
      ProducerDefinition c = new ProducerDefinition();
      // Max is set before min because max is 0 on a fresh instance, so setting min first would
      // clamp it to 0.
      c.MaxProduction = MaxProduction;
      c.MinProduction = MinProduction;
      c.UserEditable = UserEditable;
      c.ProductionPercentage = ProductionPercentage;
      CloneInTo(c);
      return c;
    }
    
    private bool ShowCoords()
    {
       return EntityInspectorHelper.ShowCoordField; 
    }
  }
}
