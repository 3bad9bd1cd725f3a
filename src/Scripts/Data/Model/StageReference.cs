/*
 * Points at a stage either by a fixed reference or by an offset below the user's highest unlocked
 * stage, resolving it through StageStore on each read.
 */
using VelrilixServices.LitJson;
using UnityEngine.Assertions;

namespace Model {
	public class StageReference {
		[JsonAlias("specific_stage", false)]
		public readonly string SpecificStageReference;

		[JsonAlias("h_u_s_minus_x", false)]
		public readonly int HUSMinusX;

		[JsonIgnore]
		public Stage SpecificStage {
			get { return StageStore.Get(SpecificStageReference); }
		}

		[JsonIgnore]
		public Stage Stage {
			get { return GetStage(); }
		}

		public StageReference() {
		}

		public StageReference(string specificStageReference, int hUSMinusX) {
			SpecificStageReference = specificStageReference;
			HUSMinusX = hUSMinusX;
		}

		private Stage GetStage() {
			// Exactly one mode must be set: a non-null reference with a negative offset, or a null
			// reference with an offset of zero or more.
			Assert.IsFalse(SpecificStageReference == null && HUSMinusX < 0);
			Assert.IsFalse(SpecificStageReference != null && HUSMinusX >= 0);

			if(SpecificStageReference != null) {
				return StageStore.Get(SpecificStageReference);
			} else {
				return StageStore.GetHighestUnlockedStageMinusX(Millionaire.Instance.User.Level, HUSMinusX);
			}
		}
	}
}
