/*
 * A named list of trait changes that turns a monster into its strong variant.
 * MonsterDefinition.SetMonsterData applies the changes in list order: absolute changes add their
 * value, and the others add that percentage of the current trait.
 */
using System.Collections.Generic;
using Dugen.Items;

namespace Dugen
{
public class StrongDefinition {
	public string name;
	public List<TraitChange> traitChanges = new List<TraitChange>(4);
	public StrongDefinition(string name)
	{
		this.name = name;
	}
	public void AddTraitChange(Trait trait, int value, StatsChangeType type)
	{
		traitChanges.Add(new TraitChange(trait, value, type));
	}
	public void AddTraitChange(TraitChange traitChange)
	{
		traitChanges.Add(traitChange);
	}
};
};
