/*
 * On each OnLocalize call, reads the selected language direction and, when the serialized Text's
 * horizontal alignment points against it, mirrors the alignment left to right while keeping its
 * upper, middle or lower row; centered anchors are never changed, and nothing happens while the
 * text field is null.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Polyglot
{
	public class AlignedTextComponent : MonoBehaviour, ILocalize
	{
		[SerializeField]
		[Tooltip("The text component to align")]
		Text text;

		public void OnLocalize()
		{
			LanguageDirection direction = Localization.Instance.SelectedLanguageDirection;

			if (this.text != null) {
				UpdateAlignment (text, direction);
			}
		}

		void UpdateAlignment (Text text, LanguageDirection direction)
		{
			// Only a left or right anchor opposing the direction reaches the switch; under
			// RightToLeft, MiddleLeft becomes MiddleRight, and a second call keeps it, since it no
			// longer opposes.
			if (IsOppositeDirection (text.alignment, direction)) {
				switch (text.alignment) {
				case TextAnchor.UpperLeft:
					text.alignment = TextAnchor.UpperRight;
					break;
				case TextAnchor.UpperRight:
					text.alignment = TextAnchor.UpperLeft;
					break;
				case TextAnchor.MiddleLeft:
					text.alignment = TextAnchor.MiddleRight;
					break;
				case TextAnchor.MiddleRight:
					text.alignment = TextAnchor.MiddleLeft;
					break;
				case TextAnchor.LowerLeft:
					text.alignment = TextAnchor.LowerRight;
					break;
				case TextAnchor.LowerRight:
					text.alignment = TextAnchor.LowerLeft;
					break;
				}
			}
		}

		/// <summary>
		/// Any direction value other than these two returns false, leaving alignment unchanged.
		/// </summary>
		bool IsOppositeDirection (TextAnchor alignment, LanguageDirection direction)
		{
			return ((direction == LanguageDirection.LeftToRight) && IsAlignmentRight (alignment))
				|| ((direction == LanguageDirection.RightToLeft) && IsAlignmentLeft (alignment));
		}

		bool IsAlignmentRight (TextAnchor alignment)
		{
			return (alignment == TextAnchor.LowerRight) || (alignment == TextAnchor.MiddleRight) || (alignment == TextAnchor.UpperRight);
		}

		bool IsAlignmentLeft (TextAnchor alignment)
		{
			return (alignment == TextAnchor.LowerLeft) || (alignment == TextAnchor.MiddleLeft) || (alignment == TextAnchor.UpperLeft);
		}
	}
}
