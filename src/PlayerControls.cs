using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors {
	/// <summary>
	/// The game's input actions. Each instance has its own actions, and each user enables and
	/// disables the ones it uses.
	/// </summary>
	public class PlayerControls {
		public PlayerActions Player { get; } = new PlayerActions();

		/// <summary>
		/// The actions of the Player map.
		/// </summary>
		public class PlayerActions {
			public InputAction Move { get; } = new InputAction("Move", InputActionType.Value);
			public InputAction Aim { get; } = new InputAction("Aim", InputActionType.Value);
			public InputAction Back { get; } = new InputAction("Back", InputActionType.Button);
			public InputAction Escape { get; } = new InputAction("Escape", InputActionType.Button);
			public InputAction OpenInfoDisplay { get; } = new InputAction("OpenInfoDisplay", InputActionType.Button);
			public InputAction ScrollSeedForwardDigital { get; } = new InputAction("ScrollSeedForwardDigital", InputActionType.Button);
			public InputAction ScrollSeedBackwardDigital { get; } = new InputAction("ScrollSeedBackwardDigital", InputActionType.Button);
			public InputAction ScrollSeedAnalog { get; } = new InputAction("ScrollSeedAnalog", InputActionType.Value);
		}
	}
}
