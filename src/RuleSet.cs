/*
 * Holds an ordered list of rules, each a strategy number plus conditions, and chooses a strategy
 * from the rules whose conditions all hold. Arrays grow and shrink by copying. Random generation,
 * mutation and crossover change sets in place so they can be evolved. The XML attributes name the
 * elements used with XmlSerializer.
 */
using System;
using System.Xml;
using Boo.Lang;
using UnityEngine;
using System.Xml.Serialization;
using UnityScript.Lang;

[Serializable][XmlRoot("ruleCollection")]
public class RuleSet {
	[XmlArray("rules"),XmlArrayItem("rule")]
	public RuleSet.Rule[] rules;
	
	/// <summary>
	/// Returns -1 when there are no rules or none is met, and the single met rule's strategy when
	/// exactly one is met. Otherwise it returns the strategy of the first met rule with the most
	/// conditions. Example: met rules with 2, 3 and 3 conditions give the strategy of the first
	/// three-condition rule.
	/// </summary>
	public virtual int getExecuteStrategy() {
		if(rules == null || rules.Length == 0) {
			return -1;
		}
		int numOfConditionsMet = 0;
		bool[] boolList = new bool[rules.Length];
		for (var index = 0; index < rules.Length; index++)
		{
			if(rules[index].allConditionsMet()) {
				boolList[index] = true;
				numOfConditionsMet++;
			} else {
				boolList[index] = false;
			}
		}
		if(numOfConditionsMet == 0) {
			return -1;
		} else if(numOfConditionsMet == 1) {
			for (var index2 = 0; index2 < rules.Length; index2++)
			{
				if(boolList[index2] == true) {
					return rules[index2].strategy;
				}
			}
		}
		int lastMetCount = -1;
		bool isDraw = false;
		int lastIndex = -1;
		for (var index3 = 0; index3 < rules.Length; index3++)
		{
			if(boolList[index3] == true) {
				if(rules[index3].conditions.Length > lastMetCount) {
					lastMetCount = rules[index3].conditions.Length;
					lastIndex = index3;
					isDraw = false;
				} else if(rules[index3].conditions.Length == lastMetCount) {
					isDraw = true;
				}
			}
		}
		if(isDraw == true) {
			for (var index4 = 0; index4 < rules.Length; index4++)
			{
				if(boolList[index4] == true && lastMetCount == rules[index4].conditions.Length) {
					return rules[index4].strategy;
				}
			}
		} else {
			return rules[lastIndex].strategy;
		}
		return 0;
	}
	
	public static RuleSet generateRandom() {
		var rs = new RuleSet();
		// Random.Range with int bounds excludes the upper bound, so a new set has one to five
		// random rules.
		int numRules = UnityEngine.Random.Range(1,6);
		for(int i=0;i<numRules;i++) {
			RuleSet.Rule ruleTmp = Rule.generateRandom();
			rs.addRule(ruleTmp);
		}
		return rs;
	}
	
	/// <summary>
	/// Copies the array into one a slot longer, so the new rule always goes last; null rules start
	/// a one-element array.
	/// </summary>
	public virtual void addRule(RuleSet.Rule rule) {
		if(rules == null) {
			rules = (new RuleSet.Rule[1] as RuleSet.Rule[]);
			rules[0] = ((RuleSet.Rule)rule);
		} else {
			var tempArray = (new RuleSet.Rule[rules.Length + 1] as RuleSet.Rule[]);
			int index;
			for (index = 0; index < rules.Length; index++)
			{
				tempArray[index] = rules[index];
			}
			tempArray[index] = ((RuleSet.Rule)rule);
			this.rules = tempArray;
		}
	}
	
	/// <summary>
	/// Drops rules with no conditions, which allConditionsMet would otherwise treat as always met.
	/// Stepping i back rechecks the rule that shifted into the removed slot. Expects rules to be
	/// non-null.
	/// </summary>
	public virtual void removeEmptys() {
		for(int i=0; i<rules.Length; i++) {
			if(rules[i].conditions.Length == 0) {
				removeRule(i);
				i--;
			}
		}
	}
	
	/// <summary>
	/// Copies all rules except the one at index into an array one shorter; an out-of-range index
	/// copies every rule and throws. Null or empty rules are left alone.
	/// </summary>
	public virtual void removeRule(int index) {
		if(rules == null || rules.Length == 0) {
			return;
		}
		var tempArray = (new RuleSet.Rule[rules.Length - 1] as RuleSet.Rule[]);
		int tempArrayCounter = 0;
		for (var i = 0; i < rules.Length; i++)
		{
			if(i != index) {
				tempArray[tempArrayCounter] = rules[i];
				tempArrayCounter++;
			}
		}
		this.rules = tempArray;
	}
	
	public virtual void mutate() {
		// The int overload returns 0 to 98, so 50 of 99 outcomes add or remove a rule and the rest
		// mutate one random rule.
		float diceRoll = UnityEngine.Random.Range(0, 99);
		if (diceRoll < 50) {
			mutate_addOrRemove();
		} else {
			if(rules.Length == 0) {
				return;
			}
			var ruleIndex = UnityEngine.Random.Range(0, rules.Length);
			this.rules[ruleIndex].mutate();
		}
	}
	
	public virtual void mutate_addOrRemove() {
		var addOrRemove = UnityEngine.Random.Range(0, 2);
		if (addOrRemove == 0) {
			var removeIndex = UnityEngine.Random.Range(0, rules.Length);
			removeRule(removeIndex);
		} else {
			var stratIndex = UnityEngine.Random.Range(0, 4);
			addRule(RuleSet.Rule.generateRandom());
		}
	}
	
	/// <summary>
	/// Swaps rules between two sets in place and returns them; rs1 and rs2 are the parents
	/// themselves, not copies. The longer parent comes first, and each of its positions is taken
	/// with even odds. At shared positions the two rules swap; past the shorter parent's length,
	/// the rule moves to the shorter parent's end. Example: with 4 and 2 rules, moving position 2
	/// leaves 3 and 3.
	/// </summary>
	public static RuleSet[] crossover(RuleSet parent1, RuleSet parent2) {
		RuleSet tmpParent = null;
		if(parent1.rules.Length < parent2.rules.Length) {
			tmpParent = parent1;
			parent1 = parent2;
			parent2 = tmpParent;
		}
		int p;
		RuleSet rs1 = parent1;
		RuleSet rs2 = parent2;
		// The shorter parent's length is fixed here, so rules appended to it during the loop are
		// never swapped back.
		int parent2Count = parent2.rules.Length;
		for (var index = 0; index < parent1.rules.Length; index++)
		{
			p = UnityEngine.Random.Range(0, 2);
			if (p == 1) {
				if(index < parent2Count) {
					RuleSet.Rule tmpRule = parent1.rules[index];
					rs1.rules[index] = parent2.rules[index];
					rs2.rules[index] = tmpRule;
				} else {
					rs2.addRule(parent1.rules[index]);
					// Removing at index shifts the next rule into it, so index is taken again.
					rs1.removeRule(index);
					index--;
				}
			}
		}
		RuleSet[] ruleSA = new RuleSet[2];
		ruleSA[0] = rs1;
		ruleSA[1] = rs2;
		return ruleSA;
	}
	
	/// <summary>
	/// A single rule: a strategy number chosen when every condition in conditions holds.
	/// </summary>
	[Serializable][XmlRoot("conditionCollection")]
	public class Rule {
		[XmlAttribute("strategy")]
		public int strategy;
		
		[XmlArray("conditions"),XmlArrayItem("condition")]
		public ConditionValues.Condition[] conditions;
		
		public Rule() {
		}
		
		public Rule(int strategy, ConditionValues.Condition[] conditions) {
			this.strategy = strategy;
			this.conditions = conditions;
		}
		
		public Rule(int strategy, ConditionValues.Condition conditions) {
			this.strategy = strategy;
			this.conditions = (new ConditionValues.Condition[1] as ConditionValues.Condition[]);
			this.conditions[0] = ((ConditionValues.Condition)conditions);
		}
		
		public static Rule generateRandom() {
			Rule r = new Rule();
			int stratIndex = UnityEngine.Random.Range(0, 4);
			Debug.Log("rand strat=" + stratIndex);
			r.strategy = stratIndex;
			int numConditions = UnityEngine.Random.Range(1, 6);
			for (int i=0; i<numConditions; i++) {
				r.addCondition(ConditionValues.Condition.generateRandom());
			}
			return r;
		}
		
		/// <summary>
		/// A null array is first replaced by an empty one, so the first added condition lands at
		/// index 0.
		/// </summary>
		public virtual void addCondition(ConditionValues.Condition addCondition) {
			if (conditions == null) {
				conditions = new ConditionValues.Condition[0];
			}
			var c = (new ConditionValues.Condition[conditions.Length + 1] as ConditionValues.Condition[]);
			int i;
			for (i=0; i<conditions.Length; i++) {
				c[i] = conditions[i];
			}
			c[i] = ((ConditionValues.Condition)addCondition);
			this.conditions = c;
		}
		
		/// <summary>
		/// Appends the given conditions after the existing ones; conditions must already be
		/// non-null here.
		/// </summary>
		public virtual void addCondition(ConditionValues.Condition[] addCondition) {
			var tempArray = new ConditionValues.Condition[conditions.Length + addCondition.Length];
			for (int tempArrayCounter1=0; tempArrayCounter1<conditions.Length; tempArrayCounter1++) {
				tempArray[tempArrayCounter1] = conditions[tempArrayCounter1];
			}
			for (int tempArrayCounter2=conditions.Length; tempArrayCounter2<conditions.Length + addCondition.Length; tempArrayCounter2++) {
				tempArray[tempArrayCounter2] = addCondition[tempArrayCounter2-conditions.Length];
			}
			this.conditions = tempArray;
		}
		
		/// <summary>
		/// Copies all but the condition at index into an array one shorter; with no conditions the
		/// size would be -1, so callers check for emptiness first, as mutate_addOrRemove does.
		/// </summary>
		public virtual void removeCondition(int index) {
			var tempArray = new ConditionValues.Condition[conditions.Length - 1];
			int tempArrayCounter = 0;
			for (int i=0; i<conditions.Length; i++) {
				if (i != index) {
					tempArray[tempArrayCounter] = conditions[i];
					tempArrayCounter++;
				}
			}
			this.conditions = tempArray;
		}
		
		public virtual void mutate() {
			float diceRoll = UnityEngine.Random.Range(0, 99);
			if (diceRoll < 50) {
				mutate_addOrRemove();
			} else {
				mutate_change();
			}
		}
		
		public virtual void mutate_addOrRemove() {
			var addOrRemove = UnityEngine.Random.Range(0, 2);
			if (addOrRemove == 0) {
				if(conditions.Length == 0) {
					return;
				}
				var removeIndex = UnityEngine.Random.Range(0, conditions.Length);
				removeCondition(removeIndex);
			} else {
				addCondition(ConditionValues.Condition.generateRandom());
			}
		}
		
		public virtual void mutate_change() {
			if(conditions.Length == 0) {
				return;
			}
			var changeIndex = UnityEngine.Random.Range(0, conditions.Length);
			this.conditions[changeIndex].mutate();
		}
		
		/// <summary>
		/// Stops at the first unmet condition; a rule with no conditions counts as met.
		/// </summary>
		public virtual bool allConditionsMet() {
			for( int i = 0; i < conditions.Length; i++ ) {
				if( !conditions[i].isMet()) {
					return false;
				}
			}
			return true;
		}
		
	}
	
}
