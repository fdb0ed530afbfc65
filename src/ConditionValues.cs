/*
 * Defines the conditions that rule sets test: MinMax holds a range for codes 0 to 2, and Bool
 * holds a wanted flag for codes 3 to 7. Condition dispatches isMet and mutate by runtime type, and
 * each subclass answers by passing its own values to a static query on LookRotation_TowardsTarget.
 * Ranges are clamped to the game's current totals, so they rely on buildLaby having set the Pellet
 * and PowerPellet counts. XmlInclude lets a serialized Condition be either subclass.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using RangeAttribute = UnityEngine.RangeAttribute;

[System.Serializable]
public class ConditionValues  {
	
	// The condition codes, as isMet and keepBounds read them.
	public const int TimeLeftCond=0;
	public const int distPelletsOnWay=1;
	public const int distTargetPelletBonus=2;
	public const int isVisible=3;
	public const int isPower=4;
	public const int normalizedDistFromTarget=5;
	public const int hasHit=6;
	public const int canHit=7;
	
	[System.Serializable]
	[XmlInclude(typeof(Bool))][XmlInclude(typeof(MinMax))]
	public class Condition {
		[XmlAttribute("condition")]
		public int condition;
		
		/// <summary>
		/// Parameterless constructors let XmlSerializer create instances.
		/// </summary>
		public Condition(){}
		public Condition(int condition){
			this.condition=condition;
		}
		public virtual void mutate(){
			if(GetType()==typeof(MinMax)){
				int minOrMax=UnityEngine.Random.Range(0,2);
				float mutationRange=0;
				// Step size for a bound: 5 for time, 2 for pellets, 1 for power pellets.
				if(condition == 0) mutationRange=5;
				if(condition == 1) mutationRange=2;
				if(condition == 2) mutationRange=1;
				if(minOrMax==0)((MinMax)this).mutate(true,mutationRange);
				if(minOrMax==1)((MinMax)this).mutate(false,mutationRange);
			}
			if(GetType()==typeof(Bool))((Bool)this).mutate();
		}
		public virtual bool isMet(){
			if(GetType()==typeof(MinMax))return ((MinMax)this).isMet();
			if(GetType()==typeof(Bool))return ((Bool)this).isMet();
			
			return false;
		}
		public static Condition generateRandom(){
			// Integer Range excludes its upper end, which gives codes 0 to 7.
			int condition=UnityEngine.Random.Range(0,8);
		
			if(condition==0||condition==1||condition==2){
				float min=0,max=0;
				if(condition==0)max=TimeDisplay.stdTime;
				if(condition==1)max=Pellet.pelletCountThisGame;
				if(condition==2)max=PowerPellet.powerPelletCountThisGame;
				// Draws two random bounds in [0, total], and the constructor orders and clamps
				// them. Example: draws 12.4 and 3.1 give min 3.1 and max 12.4.
				return new MinMax(condition,UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
			}
			if(condition==3||condition==4||condition==5||condition==6||condition==7){
				Bool result=new Bool(condition,true);
				int minOrMax=UnityEngine.Random.Range(0,2);
				if(minOrMax==0)result.val=true; else result.val=false;
				return result;
			}
			else return null;
		}
	}
	
	[System.Serializable]
	public class MinMax:Condition {
		[XmlAttribute("min")]
		public float min;
		[XmlAttribute("max")]
		public float max;
		public MinMax(){}
		public MinMax(int condition, float min, float max) : base(condition){
			this.min=min;
			this.max=max;
			switchIfNeeded();
			keepBounds();
		}
		public virtual void switchIfNeeded(){
				if(!(min<=max)){
					float temp=min;
					min=max;
					max=temp;
				}
		}
		/// <summary>
		/// The lower bound is always 0, and the upper one is the game total for codes 0 to 2.
		/// Example: with 30 pellets, code 1 with max 34 becomes max 30.
		/// </summary>
		public virtual void keepBounds(){
			float upperBound=0, lowerBound=0;
			//time
			if(condition==0)upperBound=TimeDisplay.stdTime;
			//pelletsleft
			if(condition==1)upperBound=Pellet.pelletCountThisGame;
			//powerpelletsleft
			if(condition==2)upperBound=PowerPellet.powerPelletCountThisGame;
			
			if(!(max <=upperBound))max=upperBound;
			if(!(min >=lowerBound))min=lowerBound;
			
			
		}
		public override bool isMet(){
			//time
			if(condition==0)return LookRotation_TowardsTarget.timeRemaining(min,max);
			//pelletsleft
			if(condition==1)return LookRotation_TowardsTarget.pelletsRemaining(min,max);
			//powerpelletsleft
			if(condition==2)return LookRotation_TowardsTarget.powerPelletsRemaining(min,max);
			
			else Boo.Lang.Builtins.print("isMet returned no value");
			
			return false;
		}
		/// <summary>
		/// Inclusive at both ends.
		/// </summary>
		public virtual bool isInRange(float val){
			if(min<=val&&val<=max)return true;else return false;
		}
		public virtual void mutate(bool minOrMax, float mutationRange){
			float tempMax=this.max,tempMin=this.min,val;
			if(minOrMax==false)val=min;
			else val=max;
			// Time moves by a float in (-r, r). The other codes move by a float in (-r, r+1), and
			// the cast to int drops the fraction toward zero. Example: max 10, r 2 and a draw of
			// 1.7 give 8.3, then 8.
			if(condition==0)val-=UnityEngine.Random.Range(-mutationRange,mutationRange);
			else val=(int)(val-UnityEngine.Random.Range(-mutationRange,mutationRange+1));
			if(minOrMax==false)min=val;
			else max=val;
			// Draws again until a bound has changed, then orders and clamps the range.
			if(max==tempMax && min==tempMin)mutate(minOrMax,mutationRange);
			switchIfNeeded();
			keepBounds();
		}
	}
	[System.Serializable]
	public class Bool:Condition {
		[XmlAttribute("val")]
		public bool val;
		public Bool(){}
		public Bool(int condition, bool val) : base(condition){
			this.val=val;
		}
		/// <summary>
		/// Each code forwards val to a static query on LookRotation_TowardsTarget; any other code
		/// returns false.
		/// </summary>
		public override bool isMet(){
			//is ghost close to pacmann
			if(condition==3)return LookRotation_TowardsTarget.isGhostCloseToPacman(val);
			//is pacman powered up
			if(condition==4)return LookRotation_TowardsTarget.isPacmanPower(val);
			//is ghost close to pp
			if(condition==5)return LookRotation_TowardsTarget.isGhostCloseToPP(val);
			//is pacman close to pp
			if(condition==6)return LookRotation_TowardsTarget.isPacmanCloseToPP(val);
			//is pp reachable by pacman
			if(condition==7)return LookRotation_TowardsTarget.isPowerPelletReachableByPacman(val);
			else {Boo.Lang.Builtins.print("isMet returned no value");}
			return false;
		}
		public virtual bool isMatch(bool val){
			if(val!=this.val)return false;else return true;
		}
		/// <summary>
		/// A coin flip, so the value may stay the same.
		/// </summary>
		public override void mutate(){
			int minOrMax=UnityEngine.Random.Range(0,2);
			if(minOrMax==0)val=true;
			else val=false;
		}
	}
}
