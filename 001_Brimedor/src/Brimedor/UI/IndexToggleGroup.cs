using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.UI
{
	/// <summary>
	///   Toggle group that gives each toggle an index.
	/// </summary>
	[AddComponentMenu("UI/Index Toggle Group", 32)]
	[DisallowMultipleComponent]
	public class IndexToggleGroup : UIBehaviour
	{
		/// <summary>
		/// Turned on in Awake after listeners are attached, so the group clears the others and
		/// reports its index.
		/// </summary>
		[SerializeField]
		Toggle defaultToggle;

		[Serializable]
		public class IndexedToggleEvent : UnityEvent<int>{}

		/// <summary>
		/// Allow togles to be off.
		/// </summary>
		[SerializeField]
		bool allowSwitchOff;

		/// <summary>
		/// Retrieves the value of the allow switch off field.
		/// </summary>
		public bool AllowSwitchOff
		{
			get { return allowSwitchOff; }
			set { allowSwitchOff = value; }
		}

		/// <summary>
		/// Fired with the active index after another toggle is turned on; -1 if none is on at that
		/// moment.
		/// </summary>
		IndexedToggleEvent Toggled = new IndexedToggleEvent();

		/// <summary>
		/// Sets up our toggles.
		/// </summary>
		protected override void Awake()
		{
			// Toggles in the serialized list at Awake get listeners here; toggles registered later
			// get theirs in RegisterToggle.
			for (var i = 0; i < toggles.Count; i++)
			{
				AddToggleListener(toggles[i]);
			}

			if (defaultToggle)
			{
				defaultToggle.isOn = true;
			}
		}

		/// <summary>
		/// Swaps focus to the toggle turned on
		/// </summary>
		/// <param name="toggle">Toggle.</param>
		/// <param name="on">If set to <c>true</c> on.</param>
		void OnToggle(Toggle toggle, bool on)
		{
			if (on)
			{
				NotifyToggleOn(toggle);
			}
			else
			{
				// if no other toggle is on, keep this one on.
				var anyOn = toggles.FindAny(t => t.isOn);
				// Setting isOn back to true re-enters OnToggle with on=true, which clears the
				// others again and fires Toggled.
				if (!anyOn && !allowSwitchOff)
				{
					toggle.isOn = true;
				}
			}
		}

		/// <summary>
		/// Validates that a specified toggle is in the group.
		/// </summary>
		/// <param name="toggle">The toggle to check.</param>
		void ValidateToggleIsInGroup(Toggle toggle)
		{
			// Also rejects null, so NotifyToggleOn never works on a toggle outside the list.
			if (toggle == null || !toggles.Contains(toggle))
			{
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[]
				{
					toggle,
					this
				}));
			}
		}

		/// <summary>
		/// turns on the toggle in the group.
		/// </summary>
		/// <param name="onToggle">On toggle.</param>
		public void NotifyToggleOn(Toggle onToggle)
		{
			ValidateToggleIsInGroup(onToggle);

			// disable other toggles.
			for (int i = 0; i < toggles.Count; i++)
			{
				var toggle = toggles[i];
				if (toggle != onToggle)
				{
					// Each change here calls OnToggle(false); another toggle is on, so none is
					// forced back on.
					toggles[i].isOn = false;
				}
			}

			// Reports the first toggle that is on, which is onToggle unless onToggle itself is
			// off.
			Toggled.Invoke(ActiveToggleIndex());
		}

		/// <summary>
		/// Removes specific toggle from group
		/// </summary>
		public void UnregisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle))
			{
				return;
			}
			toggles.Remove(toggle);
			UnityAction<bool> listener;
			if (listeners.TryGetValue(toggle, out listener))
			{
				toggle.onValueChanged.RemoveListener(listener);
				listeners.Remove(toggle);
			}
		}

		/// <summary>
		/// Attaches the group listener to a toggle once.
		/// </summary>
		void AddToggleListener(Toggle toggle)
		{
			if (listeners.ContainsKey(toggle))
			{
				return;
			}
			UnityAction<bool> listener = on => OnToggle(toggle, on);
			listeners.Add(toggle, listener);
			toggle.onValueChanged.AddListener(listener);
		}

		/// <summary>
		/// Registers your toggle to the group, if you did'nt do so when it was created.
		/// </summary>
		/// <param name="toggle">The toggle to register your toggles.</param>
		public void RegisterToggle(Toggle toggle)
		{
			if (toggles.Contains(toggle))
			{
				return;
			}
			toggles.Add(toggle);
			AddToggleListener(toggle);
		}

		/// <summary>
		/// Are any of the toggles on in the group?
		/// </summary>
		/// <returns></returns>
		public bool AnyTogglesOn()
		{
			// Unlike ActiveToggle, this returns only whether some toggle is on.
			return toggles.Find((Toggle x) => x.isOn) != null;
		}

		/// <summary>
		/// Returns the toggle that is active in the group.
		/// </summary>
		/// <returns></returns>
		public Toggle ActiveToggle()
		{
			return toggles.FindFirstOrDefault((Toggle x) => x.isOn);
		}

		/// <summary>
		/// Gets the index of the active toggle.
		/// </summary>
		/// <returns></returns>
		public int ActiveToggleIndex()
		{
			return toggles.FindIndex((Toggle x) => x.isOn);
		}

		/// <summary>
		/// Sets all toggles to their off state
		/// </summary>
		public void SetAllTogglesOff()
		{
			var startingValue = allowSwitchOff;
			// Raised for the loop so OnToggle does not force the last toggle back on, then
			// restored.
			allowSwitchOff = true;

			for (var i = 0; i < toggles.Count; i++)
			{
				toggles[i].isOn = false;
			}

			allowSwitchOff = startingValue;
		}

		/// <summary>
		/// Turns on the toggle at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		public void NotifyToggleOn(int index)
		{
			// Throws ArgumentOutOfRangeException for an index outside 0..Count-1.
			var onToggle = toggles[index];
			NotifyToggleOn(onToggle);
		}

		/// <summary>
		/// Sets the listener.
		/// </summary>
		/// <param name="onToggle">On toggle.</param>
		public void SetListener(UnityAction<int> onToggle)
		{
			Toggled.AddListener(onToggle);
		}

		/// <summary> Toggles in the group.</summary>
		[SerializeField]
		List<Toggle> toggles = new List<Toggle>();

		/// <summary> Listeners attached to each toggle by the group.</summary>
		readonly Dictionary<Toggle, UnityAction<bool>> listeners = new Dictionary<Toggle, UnityAction<bool>>();
	}
}
