/*
 * Button that completes the age window when pressed. SetState(false) disables its collider and
 * fades the sprite to half alpha, and SetState(true) restores both.
 */
namespace Logo.DefaultScreens
{
	using UnityEngine;

	public class ButtonAcceptAge : AbstractButton
	{
		#region Fields
		[SerializeField] private WindowVerifyAge _window = null;
		[SerializeField] private UniversalSprite _sprite = null;
		#endregion Fields

		#region Methods
		protected override void ButtonAction() {
			_window.Complete();
		}

		public void SetState(bool newValue) {
			Collider.enabled = newValue;
			_sprite.SetAlpha((newValue) ? 1f : 0.5f, 0f);
		}
		#endregion Methods
	}
}
