/*
 * Definition of a transformer. Its base kind is always TRANSFORMER and it has no fields beyond the
 * shared ones, so Clone copies only those through CloneInTo.
 */
using FullSerializer;

namespace Zalvivo.Data
{
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class TransformerDefinition : BaseDefinition
  {
    public override EntityType Type
    {
      get
      {
        return EntityTypeHelper.SetBaseType(base.Type, EntityType.TRANSFORMER);
      }
      set
      {
        base.Type = EntityTypeHelper.SetBaseType(value, EntityType.TRANSFORMER);
      }
    }

    public override Interfaces.IGameEntityDefinition Clone()
    {
      TransformerDefinition c = new TransformerDefinition();
      CloneInTo(c);
      return c;
    }
  }
}
