/*
 * xUnit tests for RuleSet: picking a rule, ordering and clamping MinMax ranges, saving and
 * reloading a rule set, and crossover. Each test sets the static Pellet.pelletCountThisGame before
 * it builds any condition, because MinMax ranges are clamped to that count when they are built.
 */
using System.IO;
using System.Linq;
using Xunit;

public class RuleSetTests {
	static ConditionValues.MinMax PelletsLeft(float min, float max) {
		return new ConditionValues.MinMax(ConditionValues.distPelletsOnWay, min, max);
	}

	[Fact]
	public void TheMatchedRuleWithMostConditionsWinsAndTheFirstOfEquals() {
		Pellet.pelletCountThisGame = 10;
		var rules = new RuleSet();
		// An empty rule set returns -1.
		Assert.Equal(-1, rules.getExecuteStrategy());
		rules.addRule(new RuleSet.Rule(1, PelletsLeft(0, 10)));
		rules.addRule(new RuleSet.Rule(2, new ConditionValues.Condition[] { PelletsLeft(0, 10), PelletsLeft(4, 6) }));
		rules.addRule(new RuleSet.Rule(3, new ConditionValues.Condition[] { PelletsLeft(5, 5), PelletsLeft(0, 9) }));
		rules.addRule(new RuleSet.Rule(0, new ConditionValues.Condition[] { PelletsLeft(6, 10), PelletsLeft(0, 10), PelletsLeft(0, 10) }));
		// With 2 pellets left, only rule 1 matches: 4..6, 5..5 and 6..10 each exclude 2.
		Pellet.pelletsLeft = 2;
		Assert.Equal(1, rules.getExecuteStrategy());
		// Rules 2 and 3 both match with two conditions each, so rule 2 wins because it was added
		// first.
		Pellet.pelletsLeft = 5;
		Assert.Equal(2, rules.getExecuteStrategy());
		// Rule 0 matches with three conditions and beats rule 1; rule 3 fails its 5..5 range.
		Pellet.pelletsLeft = 8;
		Assert.Equal(0, rules.getExecuteStrategy());
		Pellet.pelletsLeft = 20;
		Assert.Equal(-1, rules.getExecuteStrategy());
	}

	[Fact]
	public void ARangeIsPutInOrderAndKeptInsideTheGamesCount() {
		Pellet.pelletCountThisGame = 30;
		// The bounds 40 and -5 are swapped into order, then clamped to 0..30.
		var range = PelletsLeft(40, -5);
		Assert.Equal((0f, 30f), (range.min, range.max));
	}

	[Fact]
	public void ARuleSetIsSavedAndLoadedAgain() {
		using (new TempFolder()) {
			Pellet.pelletCountThisGame = 10;
			var rules = new RuleSet();
			rules.addRule(new RuleSet.Rule(3, new ConditionValues.Condition[] { new ConditionValues.Bool(ConditionValues.isPower, false), PelletsLeft(2, 7) }));
			Directory.CreateDirectory("Gen0");
			TxtWriter.saveRuleSet(rules, "Gen0/RuleSet0.txt");
			// The rule set is loaded with index 0 and the bare file name, and this finds the file
			// saved under Gen0.
			RuleSet.Rule loaded = TxtWriter.loadRuleSet(0, "RuleSet0.txt").rules.Single();
			Assert.Equal(3, loaded.strategy);
			var power = Assert.IsType<ConditionValues.Bool>(loaded.conditions[0]);
			Assert.Equal((ConditionValues.isPower, false), (power.condition, power.val));
			var pellets = Assert.IsType<ConditionValues.MinMax>(loaded.conditions[1]);
			Assert.Equal((ConditionValues.distPelletsOnWay, 2f, 7f), (pellets.condition, pellets.min, pellets.max));
		}
	}

	[Fact]
	public void CrossoverSharesOutTheParentsRulesEachOnce() {
		Pellet.pelletCountThisGame = 10;
		var longer = new RuleSet();
		var shorter = new RuleSet();
		for (int i = 0; i < 3; i++) {
			longer.addRule(new RuleSet.Rule(i, PelletsLeft(0, i)));
		}
		shorter.addRule(new RuleSet.Rule(3, PelletsLeft(0, 3)));
		var all = longer.rules.Concat(shorter.rules).ToList();
		RuleSet[] children = RuleSet.crossover(shorter, longer);
		var shared = children[0].rules.Concat(children[1].rules).ToList();
		// The two children together hold all four parent rules, with none lost or copied twice.
		Assert.Equal(all.Count, shared.Count);
		Assert.All(all, rule => Assert.Contains(rule, shared));
	}
}
