/*
 * Drives the play-mode overlay: it shows or hides the level title as its state machine changes,
 * opens and closes the raid warning animator, spawns floating pooled numbers for healing, damage,
 * shield damage and mojo, and keeps one pooled healthbar per unit. Listeners are hooked up once in
 * InitializeService. Each number is taken from the pool and handed back by a coroutine after the
 * digit's fade time. Healthbars stay in a dictionary until RemoveUnit returns them.
 */
using System.Collections;
using System.Collections.Generic;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brimedor {
	/// <summary>
	/// This script holds all the UI elements needed for the play mode. 
	/// Units can get healthbars or display damage/healing numbers.
	/// </summary>
	public class GameOverlay : ServiceSingleton<GameOverlay> {
		// Level title
		[SerializeField] private GameObject levelTitleContent = null;
		[SerializeField] private LocalizedText levelTitleText = null;
		/// <summary>
		/// Only state changes of this state set's FSM are handled, and the set decides which states
		/// count as showing the title.
		/// </summary>
		[SerializeField] private FSMStates levelTitleStates = null;

		[SerializeField]
		[FormerlySerializedAs("waveWarning")]
		private Animator raidWarning = null;

		// Healthbars
		[SerializeField] private GameObject healthbarPrefab = null;

		// Damagenumbers
		[SerializeField] private GameObject damageNumberPrefab = null;
		[SerializeField] private GameObject mojoNumberPrefab = null;
		[SerializeField] private Transform parent = null;

		[SerializeField] private Color healNumberColor = Color.green;
		[SerializeField] private Color vikingDamageColor = Color.yellow;
		[SerializeField] private Color trollDamageColor = Color.red;
		[SerializeField] private Color shieldDamageColor = Color.white;
		[SerializeField] private Color mojoNumberColor = Color.magenta;
		[SerializeField] private Color spellColor = Color.cyan;

		/// <summary>
		/// Maps each unit to its pooled healthbar so RemoveUnit can return that same object;
		/// Dictionary.Add throws if a unit is added twice without removal.
		/// </summary>
		private Dictionary<Unit, GameObject> healthbars = new Dictionary<Unit, GameObject>();

		/// <summary>
		/// The raid warning is closed whenever level gameplay ends, whatever the level rule and end
		/// type passed with the event.
		/// </summary>
		protected override void InitializeService() {
			FSMService.AddStateChangedListener(OnStateChanged, levelTitleStates.FSM);
			Stage.LevelGameplayEndedEvent += CloseRaidWarning;
		}

		private void CloseRaidWarning(LevelRule arg1, LevelEndType arg2) {
			raidWarning.Play("Close");
		}

		public void PlayWaveWarning() {
			Sound.Instance.PlayRaidWarning();
			raidWarning.Play("Open");
		}

		/// <summary>
		/// Events from other FSMs are ignored; the title is active exactly when the new state
		/// belongs to levelTitleStates, and its text is refreshed only on show.
		/// </summary>
		private void OnStateChanged(FSMDesc fsm, StateDesc state) {
			if (levelTitleStates.FSM == fsm) {
				bool isShown = levelTitleStates.Is(fsm, state);
				levelTitleContent.SetActive(isShown);
				if (isShown) {
					Levels.UpdateLevelTitle(Stage.Instance.LevelRule, levelTitleText);
				}
			}
		}

		/// <summary>
		/// Heal numbers always use velocity multiplier 1, whatever kind of unit is healed.
		/// </summary>
		public void CreateHealNumber(Unit target, int number) {
			if (!LocalSettings.Instance.DamageNumbers || number == 0) { return; }
			CreateNumber(target.DamageNumberPoint.position, number, healNumberColor, 1, damageNumberPrefab);
		}

		public void CreateDamageNumber(IEffectSource source, Unit target, int number) {
			if (!LocalSettings.Instance.DamageNumbers || number == 0) { return; }

			// Colour priority is spell, then Viking, then the troll default, so a spell hit on a
			// Viking shows spellColor; Vikings get velocity multiplier 1, other units -1.
			Color color = trollDamageColor;
			bool isViking = target is Viking;
			if (isViking) {
				color = vikingDamageColor;
			}
			if (source == SpellService.Source) {
				color = spellColor;
			}
			CreateNumber(target.DamageNumberPoint.position, number, color, isViking ? 1 : -1, damageNumberPrefab);
		}

		public void CreateShieldDamageNumber(Unit target, int number) {
			if (!LocalSettings.Instance.DamageNumbers || number == 0) { return; }
			bool isViking = target is Viking;

			CreateNumber(target.DamageNumberPoint.position, number, shieldDamageColor, isViking ? 1 : -1, damageNumberPrefab);
		}

		/// <summary>
		/// Gated by its own MojoNumbers setting rather than DamageNumbers, always with multiplier
		/// -1 and its own prefab.
		/// </summary>
		public void CreateMojoNumber(Vector3 position, int number) {
			if (!LocalSettings.Instance.MojoNumbers || number == 0) { return; }

			CreateNumber(position, number, mojoNumberColor, -1, mojoNumberPrefab);
		}

		/// <summary>
		/// The prefab travels with the object to PutNumber so the digit goes back into the pool it
		/// was taken from.
		/// </summary>
		private void CreateNumber(Vector3 position, int number, Color color, int velocityMultiplier, GameObject prefab) {
			GameObject digitGo = PoolService.Get(prefab, parent, position, Quaternion.identity, Vector3.one);

			AnimatedDigit animatedDigit = digitGo.GetComponent<AnimatedDigit>();
			animatedDigit.VelocityMultiplier = velocityMultiplier;
			animatedDigit.Color = color;
			animatedDigit.Number = number;
			animatedDigit.Position = position;

			StartCoroutine(PutNumber(digitGo, animatedDigit.FadeTime, prefab));
		}

		/// <summary>
		/// fadeTime is read from the digit when it is created, so later changes to it do not affect
		/// this wait.
		/// </summary>
		private IEnumerator PutNumber(GameObject number, float fadeTime, GameObject prefab) {
			yield return new WaitForSeconds(fadeTime);
			PoolService.Put(prefab, number);
		}

		public void AddUnit(Unit unit) {
			// The bar is placed at the unit position offset by HealthbarPoint's position, with z
			// dropped by the Vector2 cast, then converted into parent's local space.
			GameObject healthbarGo = PoolService.Get(healthbarPrefab, parent, parent.InverseTransformPoint(unit.Position + (Vector2)unit.Settings.HealthbarPoint.position), Quaternion.identity, Vector3.one);
			Healthbar healthbarScript = healthbarGo.GetComponent<Healthbar>();
			healthbarScript.Unit = unit;

			healthbars.Add(unit, healthbarGo); //used for removal
		}

		/// <summary>
		/// Units with no recorded healthbar are skipped, judged by the lookup giving null.
		/// </summary>
		public void RemoveUnit(Unit unit) {
			GameObject healthbar = healthbars.TryGetValue(unit);
			if (healthbar != null) {
				healthbars.Remove(unit);
				PoolService.Put(healthbarPrefab, healthbar);
			}
		}
	}
}
