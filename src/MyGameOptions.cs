/*
 * Holds game settings on an object that survives scene loads and, on Start, builds three fixed
 * RuleSets. Each rule pairs a strategy number with conditions that must all hold, and
 * RuleSet.getExecuteStrategy picks a strategy from the rules whose conditions are met.
 */
using System;
using UnityEngine;

[Serializable]
public class MyGameOptions : MonoBehaviour {
	public int labyrinthSizeX = 16;
	public int labyrinthSizeY = 16;
	public int difficulty;
	
	public RuleSet ruleSet_Easy;
	public RuleSet ruleSet_Experiment1;
	public RuleSet ruleSet_Experiment2;
	
	public virtual void Start() {
		// Without this, the settings and rule sets here would be destroyed with the scene when
		// another scene loads.
		Application.DontDestroyOnLoad(this.gameObject);
		
		ruleSet_Easy = new RuleSet();
		// With one rule, this set yields strategy 2 whenever its MinMax condition over
		// TimeLeftCond, with bounds 0 and 300, is met, and -1 otherwise.
		RuleSet.Rule tempRule = new RuleSet.Rule(2,new ConditionValues.MinMax(ConditionValues.TimeLeftCond,0,300));
		ruleSet_Easy.addRule(tempRule);
		
		ruleSet_Experiment1 = new RuleSet();
		tempRule = new RuleSet.Rule(2,new ConditionValues.Bool(ConditionValues.isPower,true));
		ruleSet_Experiment1.addRule(tempRule);
		tempRule = new RuleSet.Rule(2,new ConditionValues.Bool(ConditionValues.hasHit,true));
		ruleSet_Experiment1.addRule(tempRule);
		// This rule has four conditions, more than the other two, so when all three rules are met
		// getExecuteStrategy takes this one; all three give strategy 2.
		tempRule = new RuleSet.Rule(2,new ConditionValues.Bool(ConditionValues.canHit,false));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.isVisible,false));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.isPower,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.hasHit,true));
		ruleSet_Experiment1.addRule(tempRule);
		
		ruleSet_Experiment2 = new RuleSet();
		tempRule = new RuleSet.Rule(0,new ConditionValues.Bool(ConditionValues.isVisible,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.canHit,false));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.normalizedDistFromTarget,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.canHit,true));
		ruleSet_Experiment2.addRule(tempRule);
		tempRule = new RuleSet.Rule(2,new ConditionValues.Bool(ConditionValues.normalizedDistFromTarget,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.isVisible,false));
		ruleSet_Experiment2.addRule(tempRule);
		// When several rules are met, the one with more conditions wins and a tie goes to the
		// earlier rule; both four-condition rules here give strategy 0.
		tempRule = new RuleSet.Rule(0,new ConditionValues.MinMax(ConditionValues.distTargetPelletBonus,0,0));
		tempRule.addCondition(new ConditionValues.MinMax(ConditionValues.distPelletsOnWay,0,0));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.hasHit,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.hasHit,true));
		ruleSet_Experiment2.addRule(tempRule);
		tempRule = new RuleSet.Rule(2,new ConditionValues.Bool(ConditionValues.normalizedDistFromTarget,true));
		tempRule.addCondition(new ConditionValues.Bool(ConditionValues.isVisible,false));
		ruleSet_Experiment2.addRule(tempRule);
	}
	
	public virtual void Update() {
	}
	
}
