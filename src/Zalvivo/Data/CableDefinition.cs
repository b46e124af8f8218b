/*
 * Definition of a cable entity: its base kind is always CABLE, and it adds a maximum capacity and
 * an overload duration to the shared fields.
 */
using FullSerializer;
using FullInspector;
using UnityEngine;
using Zalvivo.Interfaces;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class CableDefinition : BaseDefinition
  {
    [SerializeField, InspectorHeader("Cable")]
    public float maxCapacity = 30.03f;

    [SerializeField]
    public float overloadDuration;

    public override EntityType Type
    {
      get
      {
        return EntityTypeHelper.SetBaseType(base.Type, EntityType.CABLE);
      }
      set
      {
        base.Type = EntityTypeHelper.SetBaseType(value, EntityType.CABLE);
      }
    }

    /// <summary>
    /// Copies the cable fields, then the shared ones through CloneInTo.
    /// </summary>
    public override IGameEntityDefinition Clone()
    {
      CableDefinition c = new CableDefinition();
      c.maxCapacity = maxCapacity;
      c.overloadDuration = overloadDuration;
      CloneInTo(c);
      return c;
    }

    public override void FillDefaultValues(IGameEntityDefinition def)
    {
      base.FillDefaultValues(def);
      CableDefinition cableDef = def as CableDefinition;
      
      if (cableDef == null)
        return;
      // A zero overloadDuration counts as unset and is taken from the defaults; any non-zero value
      // is kept.
      if (overloadDuration == 0f)
        this.overloadDuration = cableDef.overloadDuration;
    }
  }
}
