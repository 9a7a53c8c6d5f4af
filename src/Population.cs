/*
 * Keeps a player's population and limit as sums of the "population" and "maxPopulation" values of
 * their entities. The static constructor hooks entity creation, destruction and repair, so each
 * counted entity adds or removes its share. It also vetoes any purchase whose population, together
 * with that of pending builders, would pass the limit. Serialize returns nothing to store, and
 * BeforeDeserialize resets the totals to zero and LimitStart.
 */
using System;
using System.Collections.Generic;
using Candlelight;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class Population : PlayerStored
{
	public const string NameShort = "ppl";
	public const string NameFull = "Population";
	
	[SerializeField, PropertyBackingField("Value")] private int value;
	
	[SerializeField, PropertyBackingField("Limit")] private int limit;

	[Tooltip("Начальный лимит населения")]
	public int LimitStart = 100;
	
	#region [STATIC]
	public static event Action<Population> OnValuesGlobalChanged;
	
	public static event Action<int> OnValuesDown;
	public static event Action<int> OnValuesUP;
	public static event Action<int> OnLimitUP;
	
	private static Dictionary<EntityData, PopulationInfo> infos;
	
	/// <summary>
	/// Nullable so that null can mean the builders' total must be recomputed; the static
	/// constructor clears it on builder events and before a load.
	/// </summary>
	private static PopulationInfo? incompleteInfo;
	
	public static PopulationInfo IncompletePopulationInfo
	{
		get
		{
			if (incompleteInfo == null)
			{
				var builders = Player.Current.Entities.GetEntities<EntityBuilder>();
				incompleteInfo = default(PopulationInfo);
				// Builders are summed by the entity they will become, so two pending builds with
				// population 4 each give a Value of 8.
				foreach (var b in builders)
					incompleteInfo += GetPopulationInfo(b.Entity);
			}
			
			return incompleteInfo.Value;
		}
	}
	
	public static PopulationInfo GetPopulationInfo(EntityData _entity)
	{
		if (_entity == null)
			return default(PopulationInfo);
		
		if (infos == null)
		{
			// Capacity maxID + 1 leaves one slot per ID; the lookup below throws for an entry that
			// is not in the database.
			infos = new Dictionary<EntityData, PopulationInfo>(EntityDatabase.instance.maxID + 1);
			foreach (EntityData e in EntityDatabase.instance.entries)
				infos.Add(e, new PopulationInfo(e));
		}
		return infos[_entity];
	}

	private static void OnEntityAppear(EntityBase _entityBase, int _mlt)
	{
		if (_entityBase is EntityBuilder)
			return;
		
		PopulationInfo pInfo = Population.GetPopulationInfo(_entityBase.EntityData);
		
		EntityRepairable repair = _entityBase as EntityRepairable;
		// An unrepaired entity adds nothing until OnEntityRepaired sends it back through here with
		// multiplier 1.
		if (repair != null && !repair.IsRepaired)
			return;
		
		if (!pInfo.isFilled)
			return;
		
		Player player = _entityBase.Player;
		// _mlt is 1 when an entity appears and -1 when it is destroyed, so destroying a house with
		// population 4 and limit 0 lowers the value by 4.
		player.Population.value += pInfo.Value * _mlt;
		player.Population.limit += pInfo.Limit * _mlt;
		player.Population.OnValuesChanged.Execute();
		if (pInfo.Limit * _mlt > 0)
			OnLimitUP.Execute(pInfo.Limit);
		else
			OnValuesDown.Execute(pInfo.Limit);
		
		if (pInfo.Value * _mlt > 0)
			OnValuesUP.Execute(pInfo.Value);
		else
			OnValuesDown.Execute(pInfo.Value);
	}
	
	public struct PopulationInfo
	{
		public bool isFilled;
		public int Value;
		public int Limit;
		
		public PopulationInfo(DatabaseEntry _entry)
		{
			FilterValuesLocalData localInfo = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(_entry);
			if (localInfo != null)
			{
				Value = localInfo.GetValue("population", 0);
				Limit = localInfo.GetValue("maxPopulation", 0);
				// An entry whose values are both zero is unfilled, so OnEntityAppear and the
				// purchase check ignore it.
				isFilled = Value != 0 || Limit != 0;
			}
			else
			{
				isFilled = false;
				Value = 0;
				Limit = 0;
			}
		}
		
		public PopulationInfo(int _value, int _limit)
		{
			Value = _value;
			Limit = _limit;
			isFilled = Value != 0 || Limit != 0;
		}
		
		public static PopulationInfo operator +(PopulationInfo _lhs, PopulationInfo _rhs)
		{
			return new PopulationInfo(_lhs.Value + _rhs.Value, _lhs.Limit + _rhs.Limit);
		}
	}
	
	#endregion

	public event Action OnValuesChanged;
	
	static Population()
	{
		EntityBuilder.OnGlobalConfirm += (_builder, _b) => incompleteInfo = null;
		EntityBuilder.OnGlobalBuilt += (_base, _b) => incompleteInfo = null;
		
		Player.OnBeforeLoad += (_player, _firstLoad) => incompleteInfo = null;
		
		EntityBase.OnEntityCreate += _e => OnEntityAppear(_e, 1);
		// Destructions flagged as clearing change nothing, so clearing the town does not drain the
		// totals.
		EntityBase.OnEntityDestroy += (_base, _isClearing) => { if (!_isClearing) OnEntityAppear(_base, -1); };
		EntityRepairable.OnEntityRepaired += _entity => OnEntityAppear(_entity, 1);
		
		EntityData.OnCanBuy += delegate(EntityData _entity, ref bool _buy, ref string _msg)
		{
			var pInfo = GetPopulationInfo(_entity);
			if (!pInfo.isFilled)
				return;
			if (pInfo.Value > 0)
			{
				// With value 90, pending builders 6 and limit 100, an entry of 5 gives 101 and is
				// refused; entries with population of zero or less are never refused here.
				if ((Player.Current.Population.Value + Population.IncompletePopulationInfo.Value + pInfo.Value > Player.Current.Population.Limit))
				{
					_buy = false;
					_msg = "FailPopulationLimit";
				}
			}
		};
	}
	
	private void Awake()
	{
		OnValuesChanged += () => OnValuesGlobalChanged.Execute(this);
	}
	
	public int Value
	{
		get { return value; }
		set
		{
			this.value = value;
			OnValuesChanged.Execute();
		}
	}
	
	public int Limit
	{
		get { return limit; }
		set
		{
			limit = value;
			OnValuesChanged.Execute();
		}
	}

	public override void BeforeDeserialize(JsonObject _data)
	{
		value = 0;
		limit = LimitStart;
	}

	public override JsonObject Serialize()
	{
		return null;
	}

	public override void Deserialize(JsonObject _data)
	{
	}
}
