/*
 * Holds default game settings that FullSerializer reads in opt-in mode, where only members marked
 * as serializable are included. Every field here carries SerializeField, so all eight are
 * serialized, and removing the attribute from one would drop it.
 */
using System.Collections.Generic;
using Zalvivo.Interfaces;
using UnityEngine;
using Zalvivo.Grids;
using FullSerializer;
using Zalvivo;

namespace Zalvivo.Data {
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class DefaultData {
        [SerializeField]
        public bool enableSocialServices;
        [SerializeField]
        public bool unlockLevelsWithProgression;
        [SerializeField]
        public SystemLanguage languageOverride;
        [SerializeField]
        public int playableLevelsCap;
        [SerializeField]
        public float returnToMenuSeconds;
        [SerializeField]
        public int poolSize;
        [SerializeField]
        public WeatherFormulas weatherFormulas;
        [SerializeField]
        public List<IGameEntityDefinition> entities;
    }
}
