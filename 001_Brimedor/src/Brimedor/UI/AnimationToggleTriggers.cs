/*
 * Serializable set of five trigger name strings for a toggle's on, off, highlighted, pressed and
 * disabled looks. Each string defaults to a matching name and is exposed through a plain get/set
 * property, so the names can be changed in the inspector or from code.
 */
using UnityEngine;

namespace Brimedor.UI
{
	[System.Serializable]
	public class AnimationToggleTriggers
	{
		[SerializeField]
		private string onTrigger = "On";

		[SerializeField]
		private string offTrigger = "Off";

		[SerializeField]
		private string highlightedTrigger = "Highlighted";

		[SerializeField]
		private string pressedTrigger = "Pressed";

		[SerializeField]
		private string disabledTrigger = "Disabled";

		public string OffTrigger
		{
			get
			{
				return offTrigger;
			}
			set
			{
				offTrigger = value;
			}
		}

		public string OnTrigger
		{
			get
			{
				return onTrigger;
			}
			set
			{
				onTrigger = value;
			}
		}

		public string HighlightedTrigger
		{
			get
			{
				return highlightedTrigger;
			}
			set
			{
				highlightedTrigger = value;
			}
		}

		public string PressedTrigger
		{
			get
			{
				return pressedTrigger;
			}
			set
			{
				pressedTrigger = value;
			}
		}

		public string DisabledTrigger
		{
			get
			{
				return disabledTrigger;
			}
			set
			{
				disabledTrigger = value;
			}
		}
	}
}
