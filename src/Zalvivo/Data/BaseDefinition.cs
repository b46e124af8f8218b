/*
 * Describes circuit entities as serializable data. EntityType packs a base kind, an energy source,
 * a size and a preview flag into separate bit groups, and EntityTypeHelper reads or replaces one
 * group while leaving the others intact. BaseDefinition holds the state that every entity
 * definition shares: type, tags, on/off state, grid coordinates and four connection points.
 * Changing Tags or On dispatches messenger notifications about its Owner. Subclasses force their
 * base kind through Type, copy their own fields in Clone and then call CloneInTo for the shared
 * ones.
 */
using FullSerializer;
using FullInspector;
using SollaVik;
using Zalvivo.Interfaces;
using UnityEngine;

namespace Zalvivo.Data
{
  /// <summary>
  /// Bits 0–2, 9 and 10 are base kinds, 3–5 are energy sources, 6–8 are sizes and 11 is the preview
  /// flag; the helper masks below depend on this grouping.
  /// </summary>
  public enum EntityType
  {
    NONE = 0,

    PRODUCER = 1 << 0,
    CONSUMER = 1 << 1,
    CABLE = 1 << 2,
    TRANSFORMER = 1 << 9,
    SWEDEN = 1 << 10,

    SMALL = 1 << 6,
    MEDIUM = 1 << 7,
    LARGE = 1 << 8,

    WIND = 1 << 3,
    WATER = 1 << 4,
    SUN = 1 << 5,

    PREVIEW = 1 << 11
  }

  public static class EntityTypeHelper
  {
    private const EntityType BaseMask = EntityType.PRODUCER
                                        | EntityType.CONSUMER
                                        | EntityType.CABLE
                                        | EntityType.TRANSFORMER
                                        | EntityType.SWEDEN;

    private const EntityType ProductionMask = EntityType.WIND
                                              | EntityType.WATER
                                              | EntityType.SUN;

    private const EntityType SizeMask = EntityType.SMALL
                                        | EntityType.MEDIUM
                                        | EntityType.LARGE;

    /// <summary>
    /// True only when every bit of isType is set, so passing NONE always returns true; HasTag below
    /// behaves the same way.
    /// </summary>
    public static bool IsType(this EntityType type, EntityType isType)
    {
      return (type & isType) == isType;
    }

    /// <summary>
    /// Clears every base-kind bit and then sets those bits of isType that are base kinds. For
    /// example, PRODUCER|WIND|SMALL with CABLE becomes CABLE|WIND|SMALL; non-base bits in isType
    /// are ignored.
    /// </summary>
    public static EntityType SetBaseType(this EntityType type, EntityType isType)
    {
      return (type & ~BaseMask).AddTag(isType & BaseMask);
    }

    public static EntityType GetBaseType(this EntityType type)
    {
      return type.Mask(BaseMask);
    }
    
    public static EntityType SetProductionType(this EntityType type, EntityType isType)
    {
      return (type & ~ProductionMask).AddTag(isType & ProductionMask);
    }

    public static EntityType GetProductionType(this EntityType type)
    {
      return type.Mask(ProductionMask);
    }
    
    public static EntityType SetSizeType(this EntityType type, EntityType isType)
    {
      return (type & ~SizeMask).AddTag(isType & SizeMask);
    }

    public static EntityType GetSizeType(this EntityType type)
    {
      return type.Mask(SizeMask);
    }

    public static EntityType Mask(this EntityType type, EntityType mask)
    {
      return type & mask;
    }

    public static bool HasTag(this EntityType tags, EntityType hasTag)
    {
      return (tags & hasTag) == hasTag;
    }

    public static EntityType AddTag(this EntityType tags, EntityType setTag)
    {
      return tags | setTag;
    }

    public static EntityType RemoveTag(this EntityType tags, EntityType removeTag)
    {
      return tags & ~removeTag;
    }

    public static EntityType ToggleTag(this EntityType tags, EntityType toggleTag)
    {
      return tags ^ toggleTag;
    }
  }

  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public abstract class BaseDefinition : ICircuitEntityDefinition, IGameEntityDefinition
  {
    /// <summary>
    /// Entity type (consumer, cable, producer)
    /// </summary>
    [ShowInInspector, SerializeField, InspectorHeader("Entity")]
    public virtual EntityType Type { get; set; }

    [SerializeField, ShowInInspector, HideInInspector]
    private bool _on;
    [SerializeField, ShowInInspector, HideInInspector]
    private EntityTags _tags;

    /// <summary>
    /// Bit mask of entity tags
    /// </summary>
    [ShowInInspector]
    public EntityTags Tags
    {
      get
      {
        return _tags;
      }
      set
      {
        EntityTags oldTags = _tags;
        // Unchanged tags leave the entity as it is; without this, reconnecting a cable (which
        // clears OVERLOADED and switches it on) would switch it off and on without end.
        if (oldTags == value)
          return;
        _tags = value;
        bool newOnValue = false;
        // The XOR of old and new tags leaves only the bits that changed, so this branch runs only
        // when BROKEN flipped. newOnValue starts false, so a tag change that leaves BROKEN alone
        // also switches the entity off.
        if (TagsUtil.HasTag(oldTags ^ _tags, EntityTags.BROKEN))
        {
          if (TagsUtil.HasTag(_tags, EntityTags.BROKEN))
          {
            // Breaking sends NBreakDownEntity and shows the breakdown notification, then switches
            // the entity off.
            Messenger.Dispatch(new NBreakDownEntity() {entity = Owner});
            Messenger.Dispatch(new NEntityNotification() {entity = Owner, type = EntityNotificationType.BREAKDOWN, show = true});
            newOnValue = false;
          }
          else
          {
            Messenger.Dispatch(new NEntityNotification() {entity = Owner, type = EntityNotificationType.BREAKDOWN, show = false});
            // Repairing (BROKEN cleared) hides the breakdown notification and switches the entity
            // back on.
            newOnValue = true;
          }
        }
        On = newOnValue;
      }
    }

    /// <summary>
    /// Activates/deactivates the entity   
    /// </summary>
    [ShowInInspector]
    public bool On
    {
      get
      {
        return _on;
      }
      set
      {
        if (_on == value)
          return;
        _on = value;
        // The on/off notification needs an entity to report, so with no Owner the value changes
        // silently; an unchanged value sends nothing at all.
        if (Owner != null)
          Messenger.Dispatch(new NTurnOnOffEntity() { entity = Owner, status = _on });
      }
    }

    /// <summary>
    /// Determines if the entity is locked for the player
    /// </summary>
    [SerializeField, ShowInInspector]
    public bool Locked { get; set; }

    /// <summary>
    /// The prefab to use for the entity
    /// </summary>
    [ShowInInspector, SerializeField]
    public string PrefabName { get; set; }

    /// <summary>
    /// The thumbnail to use in UI
    /// </summary>
    [SerializeField, ShowInInspector]
    public string ThumbnailName { get; set; }
    
    /// <summary>
    /// Localized name the game will use in UI
    /// </summary>
    [ShowInInspector, SerializeField]
    public int LocalizedName { get; set; } 

    /// <summary>
    /// The x, y grid position of the entity
    /// </summary>
    [SerializeField, InspectorDisabled]
    public Sim.Point Coord { get; set; }

    /// <summary>
    /// This is set by the map generator and is used as a workaround for
    /// gaps in the map. Can otherwise be ignored.
    /// </summary>
    [InspectorDisabled]
    public Sim.Point VirtualCoord { get; set; }

    /// <summary>
    /// Four slots, where the zero point means an empty slot; they appear in the inspector only
    /// while the coordinate-field helper flag is set.
    /// </summary>
    [SerializeField, InspectorShowIf("ShowCoords"), ShowInInspector]
    private Sim.Point[] _connections = {
                                         Sim.Point.zero,
                                         Sim.Point.zero,
                                         Sim.Point.zero,
                                         Sim.Point.zero
                                       };

    [HideInInspector]
    public Sim.Point[] Connections
    {
      get { return _connections; }
    }

    [HideInInspector]
    public int ConnectionCount
    {
      get
      {
        int connections = 0;
        // Counts the slots that differ from Sim.Point.zero. With slots (1,2), zero, (3,4), zero
        // the result is 2.
        for (int i = 0, c = Connections.Length; i < c; ++i)
        {
          if (Connections[i] != Sim.Point.zero)
            connections++;
        }
        return connections;
      }
    }

    private bool ShowCoords()
    {
       return EntityInspectorHelper.ShowCoordField; 
    }

    /// <summary>
    /// Reference to the real game entity object
    /// NOTE: This can be null!
    /// </summary>
    [ShowInInspector]
    public ICircuitEntityBehaviour Owner { get; set; }

    public abstract IGameEntityDefinition Clone();

    IGameEntityBehaviour IGameEntityDefinition.Owner { get { return Owner; } }

    public virtual IGameEntityDefinition CloneInTo(BaseDefinition c)
    {
      // Type goes through the target's override, so a subclass forces its own base kind. Tags is
      // set before On because the Tags setter rewrites On, and the later assignment restores the
      // source value. Connections and Owner are not copied.
      c.Type = Type;
      c.Tags = Tags;
      c.On = On;
      c.Locked = Locked;
      c.PrefabName = PrefabName;
      c.ThumbnailName = ThumbnailName;
      c.LocalizedName = LocalizedName;
      c.Coord = Coord;
      c.VirtualCoord = VirtualCoord;

      return c;
    }

    /// <summary>
    /// Fills only empty prefab and thumbnail names from def, while LocalizedName is always taken
    /// from it. A def that is not a BaseDefinition leaves everything unchanged.
    /// </summary>
    public virtual void FillDefaultValues(IGameEntityDefinition def)
    {
      BaseDefinition baseDef = def as BaseDefinition;
      if (baseDef == null)
        return;

      if (string.IsNullOrEmpty(this.PrefabName))
        this.PrefabName = baseDef.PrefabName;
      if (string.IsNullOrEmpty(this.ThumbnailName))
        this.ThumbnailName = baseDef.ThumbnailName;
      this.LocalizedName = baseDef.LocalizedName;
    }
  }
}
