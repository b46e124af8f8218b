/*
 * Maps device model identifiers to a quality level and a resolution factor through one shared
 * table. Create builds the instance on its first call and returns that same instance afterwards,
 * while Instance only reads it and stays null until Create has run. GetInfo looks up Unity's
 * SystemInfo.deviceModel, and any model that is not listed gets the fallback entry with level 0
 * and resolution 1.0.
 */
namespace Zalvivo.Managers {
	using System.Collections.Generic;
	using UnityEngine;

	public class DeviceInfo {
        public int level;
        public float resolution;
    }

	public class DeviceTable {
        private Dictionary<string, DeviceInfo> table;
        private static DeviceTable instance;
        /// <summary>
        /// This entry is never returned by any method.
        /// </summary>
        private DeviceInfo editorDI = new DeviceInfo { level = 2, resolution = 1.0f };
        /// <summary>
        /// Every unlisted model gets this one object by reference, so a change a caller makes to it
        /// shows up in later lookups of unknown models.
        /// </summary>
        private DeviceInfo fallback = new DeviceInfo { level = 0, resolution = 1.0f };

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each model string may appear only once in
        /// this list.
        /// </summary>
        public DeviceTable() {
            table = new Dictionary<string, DeviceInfo>();

            // iPhone
            Add("iPhone1,1", 0);
            Add("iPhone1,2", 0);
            Add("iPhone2,1", 0);
            // Entries given a third argument carry that resolution, here 0.5, and all others get
            // the default 1.0.
            Add("iPhone3,1", 0, 0.5f);
            Add("iPhone3,2", 0, 0.5f);
            Add("iPhone4,1", 0);
            Add("iPhone5,1", 1);
            Add("iPhone5,2", 1);
            Add("iPhone5,3", 1);
            Add("iPhone5,4", 1);
            Add("iPhone6,1", 2);
            Add("iPhone6,2", 2);
            Add("iPhone7,2", 2);
            Add("iPhone7,1", 2);
            Add("iPhone8,1", 2);
            Add("iPhone8,2", 2);

            // iPad
            Add("iPad2,5", 0);
            Add("iPad2,6", 0);
            Add("iPad2,7", 0);
            Add("iPad4,4", 1);
            Add("iPad4,5", 1);
            Add("iPad4,6", 1);
            Add("iPad4,7", 1);
            Add("iPad4,8", 1);
            Add("iPad4,9", 1);
            Add("iPad5,1", 2);
            Add("iPad5,2", 2);
            Add("iPad1,1", 0);
            Add("iPad2,1", 0);
            Add("iPad2,2", 0);
            Add("iPad2,3", 0);
            Add("iPad2,4", 0);
            Add("iPad3,1", 0, 0.5f);
            Add("iPad3,2", 0, 0.5f);
            Add("iPad3,3", 0, 0.5f);
            Add("iPad3,4", 1);
            Add("iPad3,5", 1);
            Add("iPad3,6", 1);
            Add("iPad4,1", 2);
            Add("iPad4,2", 2);
            Add("iPad4,3", 2);
            Add("iPad5,3", 2);
            Add("iPad5,4", 2);
            Add("iPad6,7", 2);
            Add("iPad6,8", 2);

            // iPod
            Add("iPod1,1", 0);
            Add("iPod2,1", 0);
            Add("iPod3,1", 0);
            Add("iPod4,1", 0);
            Add("iPod5,1", 0);
            Add("iPod7,1", 2);
        }

        public static DeviceTable Create() {
            // The ?? keeps the first instance, so later calls neither rebuild the table nor
            // replace it.
            instance = instance ?? new DeviceTable();
            return instance;
        }

        public static DeviceTable Instance { get { return instance; } }

        public DeviceInfo GetInfo() {
            return GetInfoFor(SystemInfo.deviceModel);
        }

        private DeviceInfo GetInfoFor(string model) {
            DeviceInfo ret = null;
            // A missing key leaves ret null, and the check below then returns the shared fallback.
            table.TryGetValue(model, out ret);

            if (ret == null)
                ret = fallback;

            return ret;
        }

        private void Add(string model, int level, float resolution = 1.0f) {
            table.Add(model, new DeviceInfo { level = level, resolution = resolution });
        }
    }
}
