/*
 * Runs each migration step whose version is above the saved one, in ascending order. Saved version
 * 0 runs both steps, version 1 runs only the second, and version 2 or higher runs none.
 */
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData {
	public class SavesMigrator {
		public static void Migrate(Dictionary<int, byte[]> saves, ushort savedVersion) {
			if (savedVersion < 1) {
				VersionOneMigrator.Migrate(saves);
			}

			if (savedVersion < 2) {
				VersionTwoMigrator.Migrate(saves);
			}
			
			System.GC.Collect();
		}
	}
}
