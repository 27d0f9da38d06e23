#pragma warning disable 414
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TrollsModel.Rules;


/// <summary>
/// Computer intellect.
/// Основная функция: при вызове Advance долбит кулдауны всех абилок
/// и каст одну из готовых спеллов.
/// </summary>
public class AI : PausableCoroutineBehaviour
{
	#region fields
	/// <summary>
	/// Юнит-владелец.
	/// </summary>
	[NonSerialized]
	private Unit unit;
	/// <summary>
	/// Ссылка на визуальные ресурсы для именнованных анимаций.
	/// </summary>
	[NonSerialized]
	private UnitSettings settings;
	/// <summary>
	/// Делать ли Cast на следующем апдейте
	/// </summary>
	private bool castAbility;
	/// <summary>
	/// Абилка к касту
	/// </summary>
	private Ability ability;
	/// <summary>
	/// AbilityArgs к касту
	/// </summary>
	private AbilityArgs args;
	public bool AbilityDisabled = false;
	#endregion

	/// <summary>
	/// Main constructor.
	/// </summary>
	public AI()
	{
	}

	#region Behaviour
	/// <summary>
	/// Link to owner unit
	/// </summary>
	public Unit Unit
	{
		get { return this.unit; }
		set { this.unit = value; }
	}

	/// <summary>
	/// Owner's unit settings, include animations (read only).
	/// </summary>
	public UnitSettings Settings
	{
		get { return this.settings; }
		set { this.settings = value; }
	}

	private bool CastAbility
	{
		get
		{
			return this.castAbility;
		}

		set
		{
			this.castAbility = value;
		}
	}

	/// <summary>
	/// Global cooldown in seconds.
	/// </summary>
	public float GlobalCooldown { get; set; }

	/// <summary>
	/// Gets the active Ai.
	/// Return null if Unit, Unit.Rule, Unit.Rule.Ai are null.
	/// Return null if failed to find AIRule.
	/// </summary>
	/// <value>The active AI.</value>
	public AIRule ActiveAI
	{
		get
		{
			// Resolved on every access. A missing Unit or Rule logs an error, but a missing AI map
			// returns null silently.
			if (Unit == null)
			{
				Log.ErrorNullRef("AI", "Unit in AI", this);
				return null;
			}
			else if (Unit.Rule == null)
			{
				Log.ErrorNullRef("AI", "Unit.Rule in " + Unit.Name, this);
				return null;
			}
			else if (Unit.Rule.AI == null)
				return null;
			return Unit.Rule.AI.TryGetValue(ActiveAIName);
		}
	}
	private string activeAIName = "Default";
	/// <summary>
	/// Имя AI из файла AI_Rules.
	/// Не применяется, если такое имя не найдено.
	/// </summary>
	public String ActiveAIName
	{
		get
		{
			return activeAIName;
		}
		set
		{
			// Null or unknown names are ignored and the previous name is kept. Unlike ActiveAI,
			// this expects Unit, its Rule and the AI map to be non-null.
			if (value == null || !Unit.Rule.AI.ContainsKey(value))
				return;
			activeAIName = value;
		}

	}
	protected readonly List<Ability> abilities = new List<Ability>();

	/// <summary>
	/// Initialization.
	/// </summary>
	protected virtual void Start()
	{
	}

	public IEnumerable<Ability> GetAbilities()
	{
		return abilities;
	}


	/// <summary>
	/// Create Abilities From Rule.
	/// </summary>
	/// <param name="unitLevelRule">Rule for unit, contains logic of abilities</param>
	public void CreateAbilitiesFromRules (UnitLevelRule unitLevelRule)
	{
		// Abilities whose logic has no registered type are skipped without a log.
		foreach (var rule in unitLevelRule.Abilities)
		{
			AbilityRule abilityRule = rule.Value;
			string logic = abilityRule.Logic;

			Type abilityType = AbilityLogicRegistry.Get(logic);
			if (abilityType == null)
			{
                continue;
            }
			Ability ability = InitAbility (abilityType, abilityRule);
			AddAbility (ability);
		}

		//enable MoveAhead & MoveKnockback for Viking's units, enable MoveToPoint for all Viking units
		if (Unit.Side == UnitSide.Vikings && !Unit.UnitRule.Immovable)
		{
			AddDefaultAbility ("MoveAhead");
			AddDefaultAbility ("MoveKnockback");
			AddDefaultAbility ("MoveToPoint");
		}
	}

	private void AddDefaultAbility(string abilityName)
	{
		// True when no existing ability has this name; the default is added only then, so a
		// rule-defined ability wins.
		bool abilityExist = abilities.All(abilityEntry => abilityEntry.Rule.Name != abilityName);
		if (abilityExist)
		{
			// Chance 1 means Advance casts it without a random roll whenever it comes up in order
			// and is ready.
			AbilityRule abilityRule = new AbilityRule()
			{
					Name = abilityName,
					VisualName = "Move",
					Chance = 1
			};

			// Only MoveToPoint is marked Continuous.
			if(abilityName == "MoveToPoint")
				abilityRule.Continuous = true;

			AddAbility(InitAbility(AbilityLogicRegistry.Get(abilityName), abilityRule));
		}
	}

	/// <summary>
	/// Init ability rule and instantiate Ability Spell
	/// </summary>
	/// <param name="abilityType">Type of Ability Spell for instance</param>
	/// <param name="abilityRule">Ability Action Rule</param>
	private Ability InitAbility(Type abilityType, AbilityRule abilityRule)
	{
		if (abilityType == null)
		{
            Log.ErrorNullRef ("AI", "abilityType", this);
            return null;
        }

		Ability newAbility = GameObject.AddComponent (abilityType) as Ability;
		if (newAbility == null)
		{
            Log.ErrorNullRef ("AI", "newAbility", this);
            return null;
        } 

		newAbility.Rule = abilityRule;
		newAbility.Unit = Unit;

		Visual visual = FindVisual (abilityRule.VisualName);

		newAbility.Visual = visual;

		newAbility.Clear ();

		// This is where abilities enter the list; AddAbility only enables and clears.
		if (!abilities.Contains (newAbility))
		{
			abilities.Add (newAbility);
		}

		return newAbility;
	}

	private Visual FindVisual (string visualName)
	{
		// An empty name, or a null entry met before a match, ends the search with an error and
		// null. An empty Visuals list returns null with no log.
		List<Visual> visuals = Settings.Visuals;
		foreach (var visual in visuals)
		{
			if (String.IsNullOrEmpty (visualName))
			{
                Log.ErrorNullRef ("AI", "VisualName", this);
                return null;
            }

			if (visual == null)
			{
                Log.ErrorNullRef ("AI", Unit.Name + ": visual is missing in Settings", Settings);
                return null;
            }

			if (visualName.Equals (visual.Tag))
			{
				return visual;
			}
		}
		return null;
	}

	/// <summary>
	/// Enable ability.
	/// </summary>
	/// <param name="newAbility">New ability.</param>
	public void AddAbility(Ability newAbility)
	{
		// Abilities never leave the list: enabling and disabling only toggle Disabled, and
		// enabling also clears state.
		newAbility.Disabled = false;
		newAbility.Clear();
	}

	/// <summary>
	/// Disable ability.
	/// </summary>
	/// <param name="newAbility">Ability to remove.</param>
	public void RemoveAbility(Ability newAbility)
	{
		newAbility.Disabled = true;
	}


	/// <summary>
	/// Get ability from abilities list with specified name.
	/// </summary>
	/// <returns>The ability.</returns>
	/// <param name="abilityTag">Ability name.</param>
	public Ability GetAbility(string abilityTag)
	{
		if (string.IsNullOrEmpty(abilityTag))
		{
            throw new ArgumentNullException("abilityTag");
        }

		// Returns the first ability whose Rule.Name matches, or null; an empty tag throws instead.
		return abilities.Find(match => abilityTag.Equals(match.Rule.Name));
	}

	/// <summary>
	/// Мозг юнита.
	/// Попытка скастовать случайно выбранную абилку
	/// с учетом всех кулдаунов и глобального джд.
	/// Рассчитывает шанс каста абилки, при 100% шанс 1.0.
	/// </summary>
	protected virtual void Advance()
	{
		if (ActiveAI == null || ActiveAI.Abilities == null)
		{
            return;
        }

		// Nothing is tried until the global cooldown is spent. PausableUpdate clamps it at 0, so
		// exact zero is reached.
		if (!Mathf.Approximately(GlobalCooldown,0.0f))
		{
			return;
		}

		// List order is priority: the first ready ability that passes its roll is cast, and the
		// loop stops. With chances 0.3 then 1.0, the first casts 30% of the time and the second
		// otherwise.
		for (int index = 0;
		     index < ActiveAI.Abilities.Count;
		     index++)
		{
			String actionTypeName = ActiveAI.Abilities[index];

			ability = abilities.Find(spell => spell.Rule.Name == actionTypeName);
			if (ability == null || ability.Disabled || !ability.IsReady || !ability.IsValid())
			{
                continue;
            }

			// A Chance of 1 or more skips the roll. Otherwise it casts when Random.value is at
			// most Chance; with 0.25, a roll of 0.2 casts and 0.6 skips.
			if (ability.Chance < 1.0f)
			{
				float random = UnityEngine.Random.value;

				if (ability.Chance < random)
				{
                    continue;
                }
			}

			Cast(ability);

			// Completes after that ability was success.
			break;
		}
	}


	/// <summary>
	/// Cast given ability
	/// </summary>
	protected void Cast(Ability ability)
	{
		Cast(ability, new AbilityArgs());
	}

	/// <summary>
	/// Cast given ability
	/// </summary>
	public void Cast(Ability nextAbility, AbilityArgs nextArgs)
	{
		// The ability held in the field is interrupted before it is replaced. The cast itself runs
		// in PausableUpdate, within the same update when queued from Advance.
		InterruptAbility ();

		ability = nextAbility;
		args = nextArgs;

		CastAbility = true;

	}

	/// <summary>
	/// Прерывает текущий каст способности.
	/// </summary>
	public void InterruptAbility()
	{
		// Clearing the flag first drops a queued cast that has not started, even when there is
		// nothing to interrupt.
		CastAbility = false;
		if (ability == null || ability.FinishedCast)
		{
            return;
        }
		ability.Interrupt();
	}

	/// <summary>
	/// Pausable update.
	/// </summary>
	virtual public void PausableUpdate()
	{
	    if (!Stage.HasInstance())
	    {
	        return;
	    }
        
        if (Unit == null)
        {
            return;
        }
        
	    // Ticks down by frame time and is clamped at 0.
	    GlobalCooldown = Mathf.Max(GlobalCooldown-Time.deltaTime,0);
	    // A new choice is made only in a fight, with the unit free and nothing queued, so an
	    // externally queued Cast is not overwritten.
	    if (Stage.Instance.Fight && !Unit.Locked && !Unit.Stunned && !CastAbility)
	    {
		    Advance();
	    }

	    if (CastAbility)
	    {
		    // A queued cast runs even when stunned or outside a fight, because this check sits
		    // outside the condition above.
		    ability.Cast(args);
		    CastAbility = false;
	    }

	    // Every ability updates after the cast, including disabled ones.
	    for (int i = 0; i < abilities.Count; i++)
	    {
		    Ability ability = abilities[i];
		    ability.PausableUpdate();
	    }
	}

	/// <summary>
	/// Raises the die event.
	/// </summary>
	public virtual void OnDie(DeathArgs args)
	{
		// Abilities get the death event before this AI is handed to the pool.
		for (int i = 0; i < abilities.Count; i++)
		{
			Ability ability = abilities[i];
			ability.OnDie(args);
		}
		PoolService.Destroy (this);
	}

	/// <summary>
	/// Remove all abilities except slave abilities.
	/// </summary>
	protected void RemoveNonSlaveAbilities()
	{
		// Slave abilities stay enabled; all others are disabled, and none leave the list.
		List<Ability> safeAbilities = new List<Ability>(abilities);
		for (int i = 0; i < safeAbilities.Count; i++)
		{
			Ability ability = safeAbilities[i];
			if (ability.Priority != AbilityPriority.Slave)
			{
				RemoveAbility (ability); 
			}
		}
	}
	#endregion
}
