/*
 * Records the save-format version in module state. Migrate throws DeprecatedClientExcepton when
 * the saved version is newer than the running logic. Otherwise it runs the stepwise migrations on
 * non-empty saves whose version differs from the current one, and then records the current
 * version.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules {
	public class DeprecatedClientExcepton : Exception {
		
	}
	
	[MessagePackObject]
	public class SavesMigrationModuleState {
		[Key(0)]
		public ushort Version;
	}
	
	public class SavesMigrationModule : ModuleBase<SavesMigrationModuleState> {
		public SavesMigrationModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

		public void Migrate(Dictionary<int, byte[]> saves) {
			if (State.Version > SharedLogic.CurrentVersion) {
				throw new DeprecatedClientExcepton();
			}

			if (saves != null && saves.Count > 0) {
				if (State.Version != SharedLogic.CurrentVersion) {
					SavesMigrator.Migrate(saves, State.Version);
				}
			}

			// The version is recorded even when no migration ran, such as with null or empty
			// saves, so later calls skip migration.
			State.Version = SharedLogic.CurrentVersion;
		}

		protected override void MakeDefaultStateProtected() {
			State = new SavesMigrationModuleState {
				Version = 0
			};
		}
	}
}
