/*
 * One mastery level from JSON: Level is reached once a stage's cash total meets Requirement.
 */
using UnityEngine.Assertions;

using VelrilixServices.LitJson;

namespace Model {
	public class StageMasteryInfo {
		[JsonAlias("level", false)]
		public readonly int Level;

		[JsonAlias("requirement", false)]
		public readonly int Requirement;

		public StageMasteryInfo() {
		}

		public StageMasteryInfo(int level, int requirement) {
			this.Level = level;
			this.Requirement = requirement;
		}
	}
}
