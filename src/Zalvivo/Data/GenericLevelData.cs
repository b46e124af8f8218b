using UnityEngine;
using Zalvivo.Utils;
using FullInspector;
using FullSerializer;
using Zalvivo.Interfaces;
using Zalvivo.UI;
using Object = UnityEngine.Object;

namespace Zalvivo.Data
{
  /// <summary>
  /// Generic level data which can be loaded with the Unity level loader
  /// </summary>
  public class GenericLevelData
  {
   
    /// <summary>
    /// Name and description are skipped by Full Serializer, so they are not saved with the level
    /// data.
    /// </summary>
    [fsIgnore, HideInInspector]
    public string levelName;

    [HideInInspector, fsIgnore]
    public string levelDescription;

    /// <summary>
    /// The time for level completion which equals "Perfect"
    /// </summary>
    public float perfectProgressTime = 30;

    /// <summary>
    /// Time for a 3-star completion
    /// </summary>
    public float threeStarTime = 60;

    /// <summary>
    /// Time for a 2-star completion
    /// </summary>
    public float twoStarTime = 120;

    /// <summary>
    /// Score bounds default to 1000000 down to 10000. The time thresholds above rise from perfect
    /// 30 to three-star 60 to two-star 120.
    /// </summary>
    public float maximumScore = 1000000;

    /// <summary>
    /// Minimum score
    /// </summary>
    public float minimumScore = 10000;
    
    /// <summary>
    /// The environment prefab to load for the level
    /// </summary>
    public string environmentPrefab;
    
    /// <summary>
    /// The tutorial to load for the level
    /// </summary>
    public string tutorialPrefab;
    
    /// <summary>
    /// Each default Currency sets type and then amount, so building this list dispatches two
    /// NCurrencyUpdated messages per entry, ten in all.
    /// </summary>
    public ObservableList<Currency> currencies = new ObservableList<Currency>
    {
      new Currency {type = CurrencyType.WORKER, amount = 1}, 
      new Currency {type = CurrencyType.TRANSFORMER, amount = 99},
      new Currency {type = CurrencyType.TRANSMISSION_TOWER_SMALL, amount = 99},
      new Currency {type = CurrencyType.TRANSMISSION_TOWER_MEDIUM, amount = 99},
      new Currency {type = CurrencyType.TRANSMISSION_TOWER_LARGE, amount = 99}
    };
    
    /// <summary>
    /// The bounds for the camera
    /// </summary>
    [InspectorDisabled]
    public float cameraBoundsRadius = 5;
    
    /// <summary>
    /// The camera position
    /// </summary>
    [InspectorDisabled]
    public Vector3 cameraPosition = Vector3.zero;

    /// <summary>
    /// Localized level name
    /// </summary>
    public int localizedLevelName = -1;
    /// <summary>
    /// Should this level have opinions?
    /// </summary>
    public bool showOpinions = true;

    /// <summary>
    /// Localized level description
    /// </summary>
    public int localizedLevelDesc = -1;

    /// <summary>
    /// Resource penalty level multiplier
    /// </summary>
    public float resourcesPenalty = 0.2f;

    /// <summary>
    /// Maximum penalty
    /// </summary>
    public float maximumPenalty = 0.5f;

    public GenericLevelData() { }
  }
}
