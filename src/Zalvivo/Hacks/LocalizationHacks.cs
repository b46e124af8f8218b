/*
 * Keeps one static level whose name and description later calls overwrite; SetLevel must be called
 * first.
 */
namespace Zalvivo.Hacks {

	using Zalvivo.Data;

	public static class LocalizationHacks {

		private static Level level;

		public static void SetLevel(Zalvivo.Data.Level l) {
			level = l;
		}

		public static void LevelName(string name) {
			level.levelData.levelName = name;
		}

		public static void LevelDescription(string desc) {
			level.levelData.levelDescription = desc;
		}

	}
}
