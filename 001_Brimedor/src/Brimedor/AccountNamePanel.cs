/*
 * Dialog for choosing the player name. On Open it fills the input with a suggested name and blocks
 * certain typed characters. The confirm button stays enabled only while the text is a valid name.
 * Confirming, from end of edit or from the button, finishes the current tutorial, sends the name
 * to LoginServer and moves VillageFSM to "Off".
 */
using System.Linq;
using Brimedor.StateMachine;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Brimedor
{
	public class AccountNamePanel : StateDialogSingleton<AccountNamePanel>
	{
		/// <summary>
		/// Characters refused while typing: returning '\0' from onValidateInput makes the
		/// InputField drop the character.
		/// </summary>
		private static readonly char[] escapedCharacters =
		{
			'\'', '"', '<', '>', '*', '@', '#', '¤', '$', '£', '~', '^', '%', '&', '/', '\\', '{', '}', '?', '+', '-'
		};
		[SerializeField]
		private LocalizedText title;
		[SerializeField]
		private InputField nameInput;
		[SerializeField]
		private ButtonContent button;

		public LocalizedText Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public InputField NameInput
		{
			get
			{
				return this.nameInput;
			}
			set
			{
				this.nameInput = value;
			}
		}

		public ButtonContent Button
		{
			get
			{
				return this.button;
			}
			set
			{
				this.button = value;
			}
		}

		protected override void Open()
		{
			base.Open();
			UpdateLayout();
		}

		// PRIVATE

		private void UpdateLayout()
		{
			if(this.Title != null)
			{
				this.Title.Key = "NAME_TITLE";
			}
			this.NameInput.onValidateInput = ValidateInput;
			this.NameInput.text = SuggestedPlayerName;
			// Listeners are cleared before they are added, so reopening the dialog does not stack
			// duplicate handlers.
			this.NameInput.onEndEdit.RemoveAllListeners();
			this.NameInput.onEndEdit.AddListener(new UnityAction<string>(this.OnValueConfirmed));
			this.NameInput.onValueChanged.RemoveAllListeners();
			this.NameInput.onValueChanged.AddListener(new UnityAction<string>(this.OnValueChanged));
			// The preset text was assigned before the change listener was attached, so the button
			// state is synced here by hand.
			this.OnValueChanged(this.NameInput.text);
			this.Button.SetListener(new UnityAction(this.OnValueConfirmed));
		}

		private static string SuggestedPlayerName
		{
			get
			{
				string playerName = (Singleton<LoginServer>.Instance.Account != null) ? Singleton<LoginServer>.Instance.Account.PlayerName : string.Empty;
				// An empty name or the default "Player" is replaced by a random two-part name, for
				// example "Grim" plus "tooth" giving "Grimtooth". The integer Random.Range
				// excludes its maximum, so every entry can be picked.
				if(string.IsNullOrEmpty(playerName) || playerName == "Player")
				{
					string[] firstParts = {
						"Bark", "Black", "Boil", "Brown", "Cross", "Dig", "Fast", "Flap", "Green", "Grey", "Grim", "Grunt", "Gargle", "Hag", "Hard", 
						"Hex", "Hurt", "Jiggle", "Long", "Loop", "Mad", "Quick", "Short", "Scar", "Squint", "Slap", "Slow", "Smart", "Snag", "Squeak", 
						"Smack", "Sneak", "Tough", "Troll", "Under", "Warp", "Wart", "Weird", "Wiggle", "Worm", "Wry"};
					string[] secondParts = {
						"bark", "bat", "bear", "belt", "bird", "boil", "brush", "cut", "ear", "eye", "feet", "fart", "finger", "foot", "grin", "gut", "hand",
						"nail", "nap", "nose", "pelt", "ring", "rock", "rune", "scar", "scream", "shout", "skin", "slap", "slate", "sling", "smile", "snail", 
						"stomp", "stone", "tooth", "twig", "wart", "welt", "worm"};
					playerName = firstParts[UnityEngine.Random.Range(0, firstParts.Length)] + secondParts[UnityEngine.Random.Range(0, secondParts.Length)];
				}
				return playerName;
			}
		}

		private char ValidateInput(string text, int charindex, char addedChar)
		{
			if(escapedCharacters.Contains(addedChar))
			{
				addedChar = '\0';
			}
			return addedChar;
		}

		private void OnValueChanged(string playerName)
		{
			if(this.Button != null)
			{
				this.Button.Interactable = ValidateInput(playerName);
			}
			else
			{
				Log.ErrorNullRef("AccountName", "Button", this);
			}
		}

		private bool ValidateInput(string text)
		{
			// A valid name is at least 3 characters long, no longer than the input's
			// characterLimit, and not "Player" in any letter case.
			return !string.IsNullOrEmpty(text) && text.Length >= 3 && text.Length <= this.NameInput.characterLimit && !text.Equals("Player", System.StringComparison.InvariantCultureIgnoreCase);
		}

		private void OnValueConfirmed(string playerName)
		{
			// onEndEdit also fires when focus leaves the field, so an invalid name there is
			// ignored silently.
			if(ValidateInput(playerName))
			{
				this.FinishCurrentTutorial();
				Singleton<LoginServer>.Instance.SetAccountName(playerName);
				FSMService.Go("VillageFSM", "Off");
			}
		}

		private void OnValueConfirmed()
		{
			// The button path confirms whatever text the field currently holds.
			this.OnValueConfirmed(this.NameInput.text);
		}
	}
}
