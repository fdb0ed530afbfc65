/*
 * Steers a ghost or pacman character through a graph of waypoint objects that it finds with
 * axis-aligned raycasts. Start caches the layer mask and fills the four neighbour fields, and
 * every path search begins from those fields. Searches recurse through neighbours'
 * Waypoint_SendMessage components, carrying a direction code from 0 to 3 for north, east, south
 * and west, and never take the reverse of the step just made. doStrategy reads a strategy number
 * from ruleSet, and each strategy sets finalTarget. setTargetToNextWpTowardsFinalTarget then picks
 * target, the next waypoint on the way, and FixedUpdate turns visual to face it. Static tests read
 * game state by object name and tag, then compare it with ranges or expected flags.
 */
using UnityEngine;
using UnityScript;
using System;

public class LookRotation_TowardsTarget : MonoBehaviour
{
	 /// <summary>
	 /// Read only when the next hop from target is target itself: true heads for the waypoint
	 /// closest to target, false for the second-closest waypoint around finalTarget. Guard sets it
	 /// to true, while Attack and the main Avoid branch set it to false.
	 /// </summary>
	 public Boolean stayAsCloseAsPossibleToFinalTarget = false;
	 /// <summary>
	 /// Next waypoint to move to; FixedUpdate dereferences it each physics step, so it must be set
	 /// before the first one.
	 /// </summary>
	 public GameObject target;
	 /// <summary>
	 /// Goal chosen by the strategies; it may be a character, a waypoint, or null when no opponent
	 /// is found by name.
	 /// </summary>
	 public GameObject finalTarget ;
	 public GameObject visual;
	/// <summary>
	/// Shared by all instances; each Start overwrites it, so it holds the mask of whichever
	/// instance started last.
	/// </summary>
	static public LayerMask myLayerMaskStatic;
	public LayerMask myLayerMask;
	/// <summary>
	/// Mask for the rays in findWayNoCharacterOnPath; a direction is explored only when its first
	/// hit is not tagged Ghost or Player.
	/// </summary>
	public LayerMask characterLayermask;
	/// <summary>
	/// Neighbour waypoints seen along +z, +x, -z and -x, matching direction codes 0 to 3; a field
	/// is null where its ray met something that is not a waypoint.
	/// </summary>
	public Transform WpNorth;
	public Transform WpEast;
	public Transform WpSouth;
	public Transform WpWest;
	
	public RuleSet ruleSet ;
	/// <summary>
	/// Last code returned by ruleSet; doStrategy overwrites it on each call.
	/// </summary>
	public int strategy ;
	
	
	virtual public void Start()
	{//start method executed each time object is created
		// Neighbours must be found before any path search, since every search starts from the Wp
		// fields.
		myLayerMaskStatic = myLayerMask;
		addAllAccessibleWPs();
	}

	virtual public void FixedUpdate()
	{//just to rotate the visual
		// Runs each physics step without a null check, so target has to be assigned first.
		visual.transform.LookAt (target.transform);
	}
	
	virtual public void setFinalTarget(GameObject target)
	{//needed for the GUI, but just sets finalTarget
		finalTarget=target;
	}
	
	virtual public void setTarget(GameObject target)
	{//needed for the GUI, but just sets target
		this.target=target;
	}
	
	/// <summary>
	/// Inclusive range test on the timeLeft of the TimeDisplay under the pacman's minimap; for
	/// example, min 0 and max 30 give true at 30 and false at 30.5. The pacman is looked up by its
	/// normal clone name first, then by the player-controlled one.
	/// </summary>
	public static Boolean timeRemaining(float min, float max){
		GameObject pacman = GameObject.Find("Pacman(Clone)");
		if(pacman == null) pacman = GameObject.Find("Pacman (playerControlled)(Clone)");
		float n = ((TimeDisplay)pacman.transform.FindChild("MinimapOrientation").FindChild("Minimap").FindChild("Time").GetComponent("TimeDisplay")).timeLeft;
		bool result = n>= min && n <= max;
		return (result);
	}
	
	public static Boolean pelletsRemaining(float min, float max){
		// The int count is compared with float bounds, so 0 remaining matches a range of 0 to 0.
		int n = Pellet.pelletsLeft;
		bool result = n>= min && n <= max;
		return (result);
	}
	
	public static Boolean powerPelletsRemaining(float min, float max){
		// Same inclusive test, applied to the static power pellet counter.
		int n = PowerPellet.powerPelletsLeft;
		bool result = n>= min && n <= max;
		return (result);
	}
	
	/// <summary>
	/// Measures the path distance from the ghost's neighbours to the pacman with
	/// findWayToFirstDistance. That method also returns 0 when it finds no path, and 0 passes the
	/// &lt;= 10 test. The answer is compared with isValue, so passing false asks whether the ghost
	/// is not close.
	/// </summary>
	public static Boolean isGhostCloseToPacman(Boolean isValue){
		GameObject pacman = GameObject.Find("Pacman(Clone)");
		if(pacman == null) pacman = GameObject.Find("Pacman (playerControlled)(Clone)");
		GameObject ghost = GameObject.Find("Ghost(Clone)");
		
		// With no ghost the result is false whatever isValue is.
		if(ghost == null) return false;
		
		float dis = ((LookRotation_TowardsTarget)ghost.GetComponent("LookRotation_TowardsTarget")).findWayToFirstDistance(pacman.transform);
		bool result=(dis <= 10);
		return (result==isValue);
	}
	
	public static Boolean isPacmanPower(Boolean isValue){
		GameObject pacman = GameObject.Find("Pacman(Clone)");
		if(pacman == null) pacman = GameObject.Find("Pacman (playerControlled)(Clone)");
		return (((PacmanState)pacman.GetComponent("PacmanState")).isPower()==isValue);
	}
	
	public static Boolean isGhostCloseToPP(bool isValue){
		GameObject ghost = GameObject.Find("Ghost(Clone)");
		GameObject[] powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet");
		
		if(ghost == null) return false;
		
		// With no power pellets min keeps this value, so the ghost counts as not close.
		float min= 999999; //big number
		float dis=0.0f;
		for (var i=0 ; i< powerPellets.Length ; i++) {
			dis = ((LookRotation_TowardsTarget)ghost.GetComponent("LookRotation_TowardsTarget")).findWayToFirstDistance(powerPellets[i].transform);
			if(dis<min) min=dis;
		}
		bool result=(min<=10);
		return (result==isValue);
	}
	
	public static Boolean isPacmanCloseToPP(bool isValue){
		GameObject pacman = GameObject.Find("Pacman(Clone)");
		if(pacman == null) pacman = GameObject.Find("Pacman (playerControlled)(Clone)");
		GameObject[] powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet");

		float min= 999999; //big number
		float dis=0.0f;
		for (var i=0 ; i< powerPellets.Length ; i++) {
			// Searches from each pellet's waypoint toward the pacman, the reverse of the direction
			// used in isGhostCloseToPP. Each pellet must lie inside some waypoint's collider
			// bounds for the cast to have an object.
			dis = ((Waypoint_SendMessage)isInsideWaypointBounds(powerPellets[i].transform.position).GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(pacman.transform);
			if(dis<min) min=dis;
		}
		

		bool result=(min<=10);
		return (result==isValue);
	}

	/// <summary>
	/// Reports whether reachability equals the requested flag. Reachability is false with no power
	/// pellets, true when pellets exist but no ghost does, and otherwise true if any pellet's
	/// waypoint is reached from the pacman with the ghost off the path. For example, asking for
	/// true while the ghost blocks every path lets the loop finish and returns false.
	/// </summary>
	public static Boolean isPowerPelletReachableByPacman(Boolean isValue){
		bool InitialisValue = isValue; //ugly workaround as UnityScript doesnt know == for booleans
		// From here isValue is always true, so isValue==InitialisValue reduces to InitialisValue,
		// and each return below yields either the requested flag or its inverse.
		isValue = true;
		GameObject ghost = GameObject.Find("Ghost(Clone)");
		GameObject pacman = GameObject.Find("Pacman(Clone)");
		if(pacman == null) pacman = GameObject.Find("Pacman (playerControlled)(Clone)");
		GameObject[] powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet");

		// No pellets means unreachable, so the result is true only when false was asked for.
		if(powerPellets.Length==0) return !(isValue==InitialisValue);
		// Pellets with no ghost count as reachable.
		if(ghost==null && powerPellets.Length>0) return !(isValue!=InitialisValue);
		
		for (var i=0 ; i< powerPellets.Length ; i++) {
			// The first pellet that passes ends the loop.
			if (((Waypoint_SendMessage)isInsideWaypointBounds(powerPellets[i].transform.position).gameObject.GetComponent("Waypoint_SendMessage")).findWayToFirstObjNotOnPath(pacman.transform, ghost.transform)==true){
				return (isValue==InitialisValue);
				}
			}
		return !(isValue==InitialisValue);
	}
	
	/// <summary>
	/// Only codes -1 to 3 act, and -1 shares the attack branch with 0; any other code leaves
	/// finalTarget and the stay flag as they were.
	/// </summary>
	virtual public void doStrategy(){// used when ai is executed

		strategy = ruleSet.getExecuteStrategy();
		if (strategy == 0 || strategy==-1)
			strategy_AttackOtherCharacter ();
		if (strategy == 1)
			strategy_AvoidOtherCharacter ();
		if (strategy == 2)
			strategy_GuardPowerPellets ();
		if (strategy == 3)
			strategy_ClosestPowerPellet ();
	}
	
	/// <summary>
	/// Picks the opposite character by this object's clone name; any other name leaves attTarget
	/// null, which clears finalTarget.
	/// </summary>
	virtual public void strategy_AttackOtherCharacter()//ai strategy
	{

		stayAsCloseAsPossibleToFinalTarget = false;
		GameObject attTarget = null;
		if(this.name == "Ghost(Clone)"){
			attTarget = GameObject.Find ("Pacman(Clone)");
			if(attTarget == null) attTarget = GameObject.Find("Pacman (playerControlled)(Clone)");
		}
		if(this.name=="Pacman(Clone)" || this.name == "Pacman (playerControlled)(Clone)")
			attTarget = GameObject.Find ("Ghost(Clone)");
		setFinalTarget(attTarget);
	}

	virtual public void strategy_AvoidOtherCharacter()
	{
		// Same opponent lookup by clone name as the attack strategy, then strategy_Avoid chooses
		// the escape waypoint.
		GameObject avoTarget = null;
		if(this.name == "Ghost(Clone)"){
			avoTarget = GameObject.Find ("Pacman(Clone)");
			if(avoTarget == null) avoTarget = GameObject.Find("Pacman (playerControlled)(Clone)");
		}
		if(this.name == "Pacman(Clone)" || this.name == "Pacman (playerControlled)(Clone)")
			avoTarget = GameObject.Find ("Ghost(Clone)");
		strategy_Avoid(avoTarget);
	}
	
	virtual public void strategy_GuardPowerPellets()
	{

		strategy_Guard("PowerPellet");
	}

	/// <summary>
	/// Sets finalTarget to the power pellet waypoint with the shortest path distance from this
	/// character, counting only pellets the opponent does not block when an opponent exists. With
	/// no candidate, finalTarget is left unchanged. findWayToFirstDistance returns 0 for no path,
	/// and such a waypoint wins over any positive distance.
	/// </summary>
	virtual public void strategy_ClosestPowerPellet ()
	{

		GameObject otherChar = null;
		if(this.name == "Ghost(Clone)"){
			otherChar = GameObject.Find ("Pacman(Clone)");
			if(otherChar == null) otherChar = GameObject.Find("Pacman (playerControlled)(Clone)");
		}
		if(this.name == "Pacman(Clone)" || this.name == "Pacman (playerControlled)(Clone)")
			otherChar = GameObject.Find ("Ghost(Clone)");
		
		GameObject[] powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet");
		
		float minDis= 9999999;
		GameObject closestPowerPellet = null;
		float pelletDis=0.0f;
		for (var i=0 ; i< powerPellets.Length ; i++) {
			if (otherChar != null){
				// Whether this character can reach the pellet's waypoint with the opponent off the
				// path is judged from that waypoint.
				if(((Waypoint_SendMessage)isInsideWaypointBounds(powerPellets[i].transform.position).gameObject.GetComponent("Waypoint_SendMessage")).findWayToFirstObjNotOnPath(this.transform, otherChar.transform)==true)
				{
					pelletDis = findWayToFirstDistance(isInsideWaypointBounds(powerPellets[i].transform.position).transform);
					if(pelletDis<minDis)
					{
						minDis=pelletDis;
						closestPowerPellet=isInsideWaypointBounds(powerPellets[i].transform.position).gameObject;
					}
				}
			}
			else{
				pelletDis = findWayToFirstDistance(isInsideWaypointBounds(powerPellets[i].transform.position).transform);
				if(pelletDis<minDis)
				{
					minDis=pelletDis;
					closestPowerPellet=isInsideWaypointBounds(powerPellets[i].transform.position).gameObject;
				}
			}
		}
		
		if(closestPowerPellet!=null)
		{
			setFinalTarget(closestPowerPellet);
		}
	}
	
	/// <summary>
	/// Chooses an escape waypoint in three tiers. The first goes through neighbours that lie
	/// farther from avoTarget by path distance than this character does. The second takes any
	/// waypoint with a character-free path. The last takes the waypoint nearest to this character.
	/// </summary>
	virtual public void strategy_Avoid(GameObject avoTarget)
	{
		Transform waypoints = null;
		waypoints = (GameObject.Find("LabyrinthBuilder").transform.FindChild("WayPoints"));
		Transform wpWithMostDistance = null;
		float maxDistance=0;
		float tempDistance=0;
		
		if(WpNorth!=null)
		{
			// Only a neighbour that increases the path distance to avoTarget is tried; for
			// example, 12 from WpNorth against 8 from here qualifies.
			if(((Waypoint_SendMessage)WpNorth.GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(avoTarget.transform) > findWayToFirstDistance(avoTarget.transform))
			{
				for(var i=0 ; i < waypoints.transform.GetChildCount() ; i++)
				{
					// The free-path check does not depend on i, so it gives the same answer on
					// each pass; when it is false, this neighbour adds nothing.
					if(findWayToFirstNoCharacterOnPath(WpNorth)==true)
					{
						// Scores every waypoint by path distance measured from WpNorth with code
						// 0, so that search never steps back south toward this character.
						// maxDistance is shared by all four blocks, so the farthest waypoint over
						// all neighbours wins.
						tempDistance = ((Waypoint_SendMessage) WpNorth.GetComponent("Waypoint_SendMessage")).findWayToDistance(waypoints.transform.GetChild(i), WpNorth, 0, 0.0f);
						if(tempDistance>maxDistance)
						{
							maxDistance=tempDistance;
							wpWithMostDistance=waypoints.transform.GetChild(i);
						}
					}
				}
			}
		}
		// Same as the north block with code 1; a higher score here replaces the north choice.
		if(WpEast!=null)
		{
			if(((Waypoint_SendMessage)WpEast.GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(avoTarget.transform) > findWayToFirstDistance(avoTarget.transform))
			{
				for(var i=0 ; i < waypoints.transform.GetChildCount() ; i++)
				{
					if(findWayToFirstNoCharacterOnPath(WpEast)==true)
					{
						tempDistance = ((Waypoint_SendMessage) WpEast.GetComponent("Waypoint_SendMessage")).findWayToDistance(waypoints.transform.GetChild(i), WpEast, 1, 0.0f);
						if(tempDistance>maxDistance)
						{
							maxDistance=tempDistance;
							wpWithMostDistance=waypoints.transform.GetChild(i);
						}
					}
				}
			}
		}
		if(WpSouth!=null)
		{
			if(((Waypoint_SendMessage)WpSouth.GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(avoTarget.transform) > findWayToFirstDistance(avoTarget.transform))
			{
				for(var i=0 ; i < waypoints.transform.GetChildCount() ; i++)
				{
					if(findWayToFirstNoCharacterOnPath(WpSouth)==true)
					{
						tempDistance = ((Waypoint_SendMessage) WpSouth.GetComponent("Waypoint_SendMessage")).findWayToDistance(waypoints.transform.GetChild(i), WpSouth, 2, 0.0f);
						if(tempDistance>maxDistance)
						{
							maxDistance=tempDistance;
							wpWithMostDistance=waypoints.transform.GetChild(i);
						}
					}
				}
			}
		}
		if(WpWest!=null)
		{
			if(((Waypoint_SendMessage)WpWest.GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(avoTarget.transform) > findWayToFirstDistance(avoTarget.transform))
			{
				for(var i=0 ; i < waypoints.transform.GetChildCount() ; i++)
				{
					if(findWayToFirstNoCharacterOnPath(WpWest)==true)
					{
						tempDistance = ((Waypoint_SendMessage) WpWest.GetComponent("Waypoint_SendMessage")).findWayToDistance(waypoints.transform.GetChild(i), WpWest, 3, 0.0f);
						if(tempDistance>maxDistance)
						{
							maxDistance=tempDistance;
							wpWithMostDistance=waypoints.transform.GetChild(i);
						}
					}
				}
			}
		}
		
		// Second tier: no qualifying neighbour gave a score, so maxDistance is still 0, and every
		// waypoint with a free path is ranked by its own path distance to avoTarget.
		if (wpWithMostDistance==null)
		{
			for(var i=0 ; i < waypoints.transform.GetChildCount() ; i++)
			{
				if(findWayToFirstNoCharacterOnPath(waypoints.transform.GetChild(i))==true)
				{
					tempDistance = ((Waypoint_SendMessage)waypoints.transform.GetChild(i).GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(avoTarget.transform);
					if(tempDistance>maxDistance)
					{
						maxDistance=tempDistance;
						wpWithMostDistance=waypoints.transform.GetChild(i);
					}
				}
			}
		}
		
		// The last tier leaves the stay flag unchanged, unlike the branch below.
		if (wpWithMostDistance==null) setFinalTarget(findClosestWPToTarget(this.gameObject.transform, myLayerMask).gameObject);
		else
		{
			stayAsCloseAsPossibleToFinalTarget=false;
			setFinalTarget(wpWithMostDistance.gameObject);
		}
	}
	
	/// <summary>
	/// Sets the stay flag and picks a waypoint to wait at. Each candidate waypoint scores one point
	/// per reachable power pellet waypoint from which findWayToFirstObjNotOnPath toward the
	/// opponent returns false for that candidate. The opponent's own waypoint is excluded from
	/// scoring.
	/// </summary>
	virtual public void strategy_Guard(String targetTag)
	{

		stayAsCloseAsPossibleToFinalTarget = true;
		GameObject guaTarget = null;
		if(this.name == "Ghost(Clone)"){
			guaTarget = GameObject.Find ("Pacman(Clone)");
			if(guaTarget == null) guaTarget = GameObject.Find("Pacman (playerControlled)(Clone)");
		}
		if(this.name=="Pacman(Clone)" || this.name == "Pacman (playerControlled)(Clone)")
			guaTarget = GameObject.Find ("Ghost(Clone)");
		
		GameObject[] powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet");
		
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("WayPoint");
		UnityScript.Lang.Array targetsOnPath = new UnityScript.Lang.Array();
		UnityScript.Lang.Array targetsNotOnPathButClose = new UnityScript.Lang.Array();
		for (var i=0 ; i < waypoints.Length ; i++) { //alle Waypoints
			targetsOnPath.Push(waypoints[i]);
			// The push is undone at once when the waypoint is the one this character stands in, so
			// the current waypoint is never a candidate.
			if(isInsideWaypointBounds (this.transform.position) != null && isInsideWaypointBounds(this.transform.position) == waypoints[i].transform) targetsOnPath.Pop();
		}
		for (var i=0 ; i< powerPellets.Length ; i++) { //alle PowerPellets
			// Keeps pellets whose waypoint reaches this character with the opponent off the path;
			// these entries are Transforms, while targetsOnPath holds GameObjects.
			if(((Waypoint_SendMessage)isInsideWaypointBounds(powerPellets[i].transform.position).GetComponent("Waypoint_SendMessage")).findWayToFirstObjNotOnPath(this.gameObject.transform, guaTarget.transform)==true)
				targetsNotOnPathButClose.Push(isInsideWaypointBounds (powerPellets[i].transform.position));
		}
		// counts[j] holds the score of targetsOnPath[j].
		int[] counts = new int[targetsOnPath.length];
		for (var i=0 ; i< counts.Length ; i++) {
			counts[i]=0;
		}
		for (var i=0 ; i<targetsNotOnPathButClose.length ; i++) {
			for (var j=0 ; j<targetsOnPath.length ; j++) {//all ways to target, sequence not important because of needed clear way
				// A candidate scores when the search from the pellet's waypoint to the opponent
				// returns false for it and it is not the opponent's own waypoint.
				if (((Waypoint_SendMessage)isInsideWaypointBounds((targetsNotOnPathButClose[i] as Transform).position).GetComponent("Waypoint_SendMessage")).findWayToFirstObjNotOnPath(guaTarget.transform, (targetsOnPath[j] as GameObject).transform)==false &&
					isInsideWaypointBounds(guaTarget.transform.position) != (targetsOnPath[j] as GameObject).transform)
						counts[j]=counts[j]+1;
			}
		}
		// All ties are kept; for example, counts 0, 2, 2, 1 give a maximum of 2 and keep the
		// second and third waypoints. With no pellets every count is 0, so every candidate ties.
		var maximum=0;
		for (var i=0 ; i< counts.Length ; i++) {
			if(maximum<counts[i]) maximum=counts[i];
		}
		UnityScript.Lang.Array hashlist = new UnityScript.Lang.Array();
		for (var i=0 ; i< targetsOnPath.length ; i++) {
			if (counts[i]==maximum) hashlist.Push(targetsOnPath[i]);
		}
		var min= 0.0f;
		var dis= 0.0f;
		GameObject closest = null;
		// Among the ties, the one with the largest path distance to the opponent wins; for
		// example, 6 and 9 pick the 9. Only distances above 0 count, so if every tie returns 0,
		// closest stays null and so does finalTarget.
		for (var i=0 ; i< hashlist.length ; i++) {
			dis = ((Waypoint_SendMessage)(hashlist[i] as GameObject).GetComponent("Waypoint_SendMessage")).findWayToFirstDistance(guaTarget.transform);
			if(dis>min){
				min = dis;
				closest=hashlist[i] as GameObject;
			}
		}
		setFinalTarget(closest); //the farthest of the most wanted
	}
	
	virtual public int condition_PowerPelletCount()
	{
		// Counts only active objects with the tag, because FindGameObjectsWithTag skips inactive
		// ones.
		GameObject[] PowerPellets;
		PowerPellets=(GameObject.FindGameObjectsWithTag("PowerPellet"));
		return PowerPellets.Length;
	}

	/// <summary>
	/// With no target, seeds one from this character's own neighbours toward the waypoint around
	/// finalTarget. With a target, it advances only once the character is within 1 unit of it and
	/// otherwise does nothing.
	/// </summary>
	virtual public void setTargetToNextWpTowardsFinalTarget()
	{
		if(target==null) setTarget((findWayToFirst(findClosestWPToTargetIncludeItself(finalTarget.transform,myLayerMask))).gameObject);
		else
		{

			if(Vector3.Distance(target.transform.position, this.transform.position) < 1)
			{

				// The dangling else clauses bind by C#'s nearest-if rule: the inner pair chooses
				// by the stay flag when the next hop from target is target itself, and the outer
				// else takes the normal next hop.
				if(((Waypoint_SendMessage)target.GetComponent("Waypoint_SendMessage")).findWayToFirst(findClosestWPToTargetIncludeItself(finalTarget.transform, myLayerMask)).gameObject == target) //same Target but diff path
		  
					if(!stayAsCloseAsPossibleToFinalTarget) setTarget(((Waypoint_SendMessage)target.GetComponent("Waypoint_SendMessage")).findWayToFirst(findSecondClosestWPToTarget(finalTarget.transform)).gameObject);
					else setTarget(((Waypoint_SendMessage)target.GetComponent("Waypoint_SendMessage")).findWayToFirst(findClosestWPToTarget(target.transform, myLayerMask)).gameObject);

				else setTarget(((Waypoint_SendMessage)target.GetComponent("Waypoint_SendMessage")).findWayToFirst(findClosestWPToTargetIncludeItself(finalTarget.transform,myLayerMask)).gameObject);
			}
		}

	}

	virtual public void findNextWP()
	{//normal following of path
	  // Unlike setTargetToNextWpTowardsFinalTarget, this asks for a hop toward finalTarget itself
	  // rather than the waypoint nearest it, and has no distance check.
	  target = (((Waypoint_SendMessage)target.gameObject.GetComponent("Waypoint_SendMessage")).findWayToFirst (finalTarget.transform)).gameObject;
	}
	
	virtual public void findRandomWP()
	{//used when lost (close to final target)
		UnityScript.Lang.Array AllAccessibleWPs = new UnityScript.Lang.Array();
		// Neighbours are raycast again first, so the pick reflects the current position.
		addAllAccessibleWPs();
		if(WpNorth!=null) AllAccessibleWPs.Push(WpNorth.gameObject);
		if(WpEast!=null) AllAccessibleWPs.Push(WpEast.gameObject);
		if(WpSouth!=null) AllAccessibleWPs.Push(WpSouth.gameObject);
		if(WpWest!=null) AllAccessibleWPs.Push(WpWest.gameObject);
		// The int overload of Random.Range excludes its upper bound, so a runs from 0 to Count-1;
		// three neighbours give 0, 1 or 2.
		var a=Mathf.RoundToInt(UnityEngine.Random.Range(0, AllAccessibleWPs.Count));
		target = AllAccessibleWPs[a] as GameObject;
	}

	virtual public void addAllAccessibleWPs()
	{//adds all the accessible waypoints in each direction
		// Each ray fills one field: forward fills WpNorth, right fills WpEast, back fills WpSouth
		// and left fills WpWest.
		addWPinDirection(Vector3.forward);
		addWPinDirection(Vector3.right);
		addWPinDirection(Vector3.back);
		addWPinDirection(Vector3.left);
	}
	
	virtual public void addWPinDirection(Vector3 direction)
	{//adds accessible node in this direction
		RaycastHit hit = new RaycastHit();

		// Only the first collider on myLayerMask counts, so any other collider on the mask in
		// front hides a waypoint behind it.
		if (Physics.Raycast (this.transform.position, direction, out hit, System.Single.PositiveInfinity, myLayerMask)) {

			if(hit.collider.gameObject.tag =="WayPoint"){
				if(direction == Vector3.forward) WpNorth=hit.collider.gameObject.transform;
				if(direction == Vector3.right) WpEast=hit.collider.gameObject.transform;
				if(direction == Vector3.back) WpSouth=hit.collider.gameObject.transform;
				if(direction == Vector3.left) WpWest=hit.collider.gameObject.transform;
			}
			else{
				// A non-waypoint hit clears the field, but a ray that hits nothing leaves the
				// previous value in place.
				if(direction == Vector3.forward) WpNorth=null;
				if(direction == Vector3.right) WpEast=null;
				if(direction == Vector3.back) WpSouth=null;
				if(direction == Vector3.left) WpWest=null;
			}

		} 
		
		
	}
	
	/// <summary>
	/// Returns the first non-null hop that a neighbour's findWayTo gives, trying north, east,
	/// south, then west, so the route is the first one found rather than the shortest; returns null
	/// when all fail.
	/// </summary>
	virtual public Transform findWayToFirst(Transform target)
	{//find next WP in direction of target for setTargetTowardsFinalTarget
		
		if(this.transform.position==target.position){ return target.transform; } //could lead to problem when at exactly same pos
		
		Transform returnVal = null;
		Transform newTarget = null;
		
		if(WpNorth!=null) newTarget = (((Waypoint_SendMessage) WpNorth.gameObject.GetComponent("Waypoint_SendMessage")).findWayTo(target, WpNorth, 0));
		if(newTarget!=null) returnVal = (newTarget);
		else
		{
			if(WpEast!=null) newTarget = (((Waypoint_SendMessage)  WpEast.gameObject.GetComponent("Waypoint_SendMessage")).findWayTo(target, WpEast, 1));
			if(newTarget!=null) returnVal = (newTarget);
			else
			{
				if(WpSouth!=null) newTarget = (((Waypoint_SendMessage) WpSouth.gameObject.GetComponent("Waypoint_SendMessage")).findWayTo(target, WpSouth, 2));
				if(newTarget!=null) returnVal = (newTarget);
				else
				{
					if(WpWest!=null) newTarget = (((Waypoint_SendMessage) WpWest.gameObject.GetComponent("Waypoint_SendMessage")).findWayTo(target, WpWest, 3));
					returnVal = (newTarget==null) ? null : newTarget;
				}
			}
		}
		return returnVal;
	}
		
	/// <summary>
	/// Returns the first child of LabyrinthBuilder/WayPoints whose collider's axis-aligned world
	/// bounds contain position, or null; overlapping bounds resolve to the lower child index.
	/// </summary>
	public static Transform isInsideWaypointBounds(Vector3 position)
	{

		Transform waypoints = GameObject.Find("LabyrinthBuilder").transform.FindChild("WayPoints").transform;
		int length = waypoints.GetChildCount();
		for(var i = 0; i < length; i++)
			if(((Collider)(waypoints.transform.GetChild(i).GetComponent(typeof(Collider)))).bounds.Contains(position)) return waypoints.transform.GetChild(i).transform;
		return null;
	}
	
	public static Transform findClosestWPToTargetIncludeItself(Transform target, LayerMask mask)
	{//used when target isn't on WP
		Transform inside = isInsideWaypointBounds(target.position);
		// A waypoint containing target takes precedence over any waypoint visible from it.
		return (inside!=null) ? inside : findClosestWPToTarget(target, mask);

	}

	/// <summary>
	/// Casts from target along the four axes, keeps first hits tagged WayPoint, and returns the one
	/// nearest in straight-line distance; hits at 3 and 7 return the one at 3. iMin starts at 0, so
	/// the first hit is returned when none is under 999999.
	/// </summary>
	public static Transform findClosestWPToTarget(Transform target, LayerMask mask)
	{//used when target isn't exact on a waypoint
		UnityScript.Lang.Array wps = new UnityScript.Lang.Array();
		float min = 999999;
		int iMin=default(int);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast (target.position, Vector3.forward, out hit, System.Single.PositiveInfinity, mask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if (Physics.Raycast (target.position, Vector3.right, out hit, System.Single.PositiveInfinity, mask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if (Physics.Raycast (target.position, Vector3.back, out hit, System.Single.PositiveInfinity, mask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if(Physics.Raycast (target.position, Vector3.left, out hit, System.Single.PositiveInfinity, mask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		
		for(var i=0 ; i< wps.Count ; i++){
		if(Vector3.Distance(target.position, (wps[i] as Transform).position)<min){
			min=Vector3.Distance(target.transform.position, (wps[i] as Transform).position);
			iMin=i;
		}
		}
		return wps[iMin] as Transform;
	}

	virtual public Transform findSecondClosestWPToTarget(Transform target)
	{//used when enough freedom (not finalTarget close defensive) -> wp whereever there isn't a char
		
		LayerMask layerMask = myLayerMask;
		
		UnityScript.Lang.Array wps = new UnityScript.Lang.Array();
		float min = 999;
		int iMin=default(int);
		
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast (target.position, Vector3.forward, out hit, System.Single.PositiveInfinity, layerMask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if (Physics.Raycast (target.position, Vector3.right, out hit, System.Single.PositiveInfinity, layerMask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if (Physics.Raycast (target.position, Vector3.back, out hit, System.Single.PositiveInfinity, layerMask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		if(Physics.Raycast (target.position, Vector3.left, out hit, System.Single.PositiveInfinity, layerMask)){
			if(hit.collider.gameObject.tag=="WayPoint") wps.Push(hit.collider.gameObject.transform);
		}
		
		// Unlike findClosestWPToTarget, the waypoint containing target joins the candidates, so it
		// competes in the first pass.
		Transform newWP = isInsideWaypointBounds(target.position);
		if(newWP != null) wps.Push(newWP);
		
		for(var i=0 ; i< wps.Count ; i++){
			if(Vector3.Distance(target.position, (wps[i] as Transform).position)<min){
				min=Vector3.Distance(target.transform.position, (wps[i] as Transform).position);
				iMin=i;
			}
		}
		// Removes the nearest candidate and searches again; distances 2, 5 and 7 return the one at
		// 5. Candidates at 999 or more are never picked, which leaves iMin at 0.
		wps.RemoveAt(iMin);
		min=999;
		iMin=0;
		for(var i=0 ; i< wps.Count ; i++){
			if(Vector3.Distance(target.position, (wps[i] as Transform).position)<min){
				min=Vector3.Distance(target.transform.position, (wps[i] as Transform).position);
				iMin=i;
			}
		}
		return wps[iMin] as Transform;
	}
		
	/// <summary>
	/// Path distance from this character to target through its neighbours, tried north, east,
	/// south, west; the first neighbour giving a positive length wins. A result of 0 means either
	/// that target is this object or that no path was found.
	/// </summary>
	virtual public float findWayToFirstDistance(Transform target)
	{

		var distance = 0.0f;
		if(this.transform == target) { return 0; } //could lead to problem when at exactly same pos
		
		if(WpNorth!=null) distance = (findWayToDistance(target, WpNorth, 0, distance));
		if(distance > 0){ return distance; }
		else
		{
			if(WpEast!=null) distance = (findWayToDistance(target, WpEast, 1, distance));
			if(distance > 0) { return distance; }
			else
			{
				if(WpSouth!=null) distance = (findWayToDistance(target, WpSouth, 2, distance));
				if(distance > 0) { return distance; }
				else
				{
					if(WpWest!=null) distance = (findWayToDistance(target, WpWest, 3, distance));
					return distance <= 0 ? 0 : distance;
				}
			}
		}
		
	}
		
	/// <summary>
	/// Depth-first search from this object; previousDirection is the code of the step that led
	/// here, and both the reverse ray and the reverse neighbour are skipped. It first checks for a
	/// direct line of sight to the target, then recurses and adds the leg to whichever neighbour
	/// succeeded. For example, WpNorth 5 units away seeing the target 3 units further gives 3 + 5 =
	/// 8.
	/// </summary>
	virtual public float findWayToDistance(Transform initialTarget, Transform target, int previousDirection, float distance)
	{//used for next method
		float distanceTemp=0;
		// The target inside this object's waypoint bounds gives a path length of 0.001, small but
		// above 0, so callers that test distance > 0 still count it as found.
		if(isInsideWaypointBounds(initialTarget.position) == this.transform) return 0.001f;
		RaycastHit hit = new RaycastHit();
		// The target is moved to layer 13, so a ray whose first hit is on that layer has struck
		// the target; the ray can report it only when myLayerMask includes layer 13.
		var originalLayer = initialTarget.gameObject.layer;
		initialTarget.gameObject.layer = 13;
		if (previousDirection!=2 && Physics.Raycast (this.transform.position, Vector3.forward, out hit, System.Single.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13){
			initialTarget.gameObject.layer = originalLayer;
			return Vector3.Distance(this.transform.position, initialTarget.position);
		}
		if (previousDirection!=3 && Physics.Raycast (this.transform.position, Vector3.right, out hit, System.Single.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13){
			initialTarget.gameObject.layer = originalLayer;
			return Vector3.Distance(this.transform.position, initialTarget.position);
		}
		if (previousDirection!=0 && Physics.Raycast (this.transform.position, Vector3.back, out hit, System.Single.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13){
			initialTarget.gameObject.layer = originalLayer;
			return Vector3.Distance(this.transform.position, initialTarget.position);
		}
		if(previousDirection!=1 && Physics.Raycast (this.transform.position, Vector3.left, out hit, System.Single.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13){
			initialTarget.gameObject.layer = originalLayer;
			return Vector3.Distance(this.transform.position, initialTarget.position);
		}

		// The layer is restored before recursing, so nested calls save the real layer as
		// originalLayer and put it back correctly.
		initialTarget.gameObject.layer = originalLayer;

		// distance enters each call as 0, since a positive value returns at once; a neighbour's
		// positive result gets the leg to that neighbour added.
		if(previousDirection!=2 &&  WpNorth!=null) distance = (((Waypoint_SendMessage) WpNorth.gameObject.GetComponent("Waypoint_SendMessage")).findWayToDistance(initialTarget, WpNorth, 0, distance));
		if(distance>0 && WpNorth!=null) return distanceTemp = distance + Vector3.Distance(this.transform.position, WpNorth.position);
		else
		{
			if(previousDirection!=3 &&  WpEast!=null) distance = (((Waypoint_SendMessage) WpEast.gameObject.GetComponent("Waypoint_SendMessage")).findWayToDistance(initialTarget, WpEast, 1, distance));
			if(distance>0 && WpEast!=null) return distanceTemp=distance + Vector3.Distance(this.transform.position, WpEast.position);
			else
			{
				if(previousDirection!=0 &&  WpSouth!=null) distance = (((Waypoint_SendMessage) WpSouth.gameObject.GetComponent("Waypoint_SendMessage")).findWayToDistance(initialTarget, WpSouth, 2, distance));
				if(distance>0 && WpSouth!=null) return distanceTemp=distance  + Vector3.Distance(this.transform.position, WpSouth.position);
				else
				{
					if(previousDirection!=1 &&  WpWest!=null) distance = (((Waypoint_SendMessage) WpWest.gameObject.GetComponent("Waypoint_SendMessage")).findWayToDistance(initialTarget, WpWest, 3, distance));
					// Falls back to 0 when west also fails, and callers read 0 as no path.
					return distanceTemp = (distance>0 && WpWest!=null) 
						? distance + Vector3.Distance(this.transform.position, WpWest.position) 
						: ((distance<=0) ? 0 : 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Maps target to its waypoint and asks each neighbour in turn whether a path to it avoids
	/// characters. Returns true at the first success, and false if none succeeds or target is this
	/// object.
	/// </summary>
	virtual public Boolean findWayToFirstNoCharacterOnPath(Transform target)
	{
		var result = true;
		var temp = false;
		
		if(this.transform == target){ return false; } //could lead to problem when at exactly same pos
		
		if(WpNorth!=null) temp = findWayNoCharacterOnPath(findClosestWPToTargetIncludeItself(target, myLayerMask), WpNorth, 0, temp);
		if(temp == result) { return temp; }
		else
		{
			if(WpEast!=null) temp = findWayNoCharacterOnPath(findClosestWPToTargetIncludeItself(target, myLayerMask), WpEast, 1, temp);
			if(temp == result) { return temp; }
			else
			{
				if(WpSouth!=null) temp = findWayNoCharacterOnPath(findClosestWPToTargetIncludeItself(target, myLayerMask), WpSouth, 2, temp);
				if(temp == result) { return temp; }
				else
				{
					if(WpWest!=null) temp = findWayNoCharacterOnPath(findClosestWPToTargetIncludeItself(target, myLayerMask), WpWest, 3, temp);
					return temp!=result ? false : temp;
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Succeeds at initialTarget. Elsewhere it follows a direction only when that direction is not
	/// the reverse of previousDirection and the first collider on characterLayermask along it is
	/// not tagged Ghost or Player. A ray that hits nothing explores nothing. found enters as false
	/// from the callers here, so a true result comes from a deeper success.
	/// </summary>
	virtual public Boolean findWayNoCharacterOnPath(Transform initialTarget, Transform target, int previousDirection, Boolean found)
	{
		var result = true;


		RaycastHit hit = new RaycastHit();
		if(this.transform == initialTarget) return true;
		if (Physics.Raycast (this.transform.position, Vector3.forward, out hit, System.Single.PositiveInfinity, characterLayermask)){
			if(previousDirection!=2 &&  WpNorth!=null && hit.collider.gameObject.tag!="Ghost" && hit.collider.gameObject.tag!="Player") found = ((Waypoint_SendMessage) WpNorth.gameObject.GetComponent("Waypoint_SendMessage")).findWayNoCharacterOnPath(initialTarget, WpNorth, 0, found);

		}
		if(found == result) return found;
		
		if (Physics.Raycast (this.transform.position, Vector3.right, out hit, System.Single.PositiveInfinity, characterLayermask)){
			if(previousDirection!=3 &&  WpEast!=null && hit.collider.gameObject.tag!="Ghost" && hit.collider.gameObject.tag!="Player") found = ((Waypoint_SendMessage) WpEast.gameObject.GetComponent("Waypoint_SendMessage")).findWayNoCharacterOnPath(initialTarget, WpEast, 1, found);

		}
		if(found == result) return found;
		
		if (Physics.Raycast (this.transform.position, Vector3.back, out hit, System.Single.PositiveInfinity, characterLayermask)){
			if(previousDirection!=0 &&  WpSouth!=null && hit.collider.gameObject.tag!="Ghost" && hit.collider.gameObject.tag!="Player") found = ((Waypoint_SendMessage) WpSouth.gameObject.GetComponent("Waypoint_SendMessage")).findWayNoCharacterOnPath(initialTarget, WpSouth, 2, found);

		}
		if(found == result) return found;
		
		if (Physics.Raycast (this.transform.position, Vector3.left, out hit, System.Single.PositiveInfinity, characterLayermask)){
			if(previousDirection!=1 &&  WpWest!=null && hit.collider.gameObject.tag!="Ghost" && hit.collider.gameObject.tag!="Player") found = ((Waypoint_SendMessage) WpWest.gameObject.GetComponent("Waypoint_SendMessage")).findWayNoCharacterOnPath(initialTarget, WpWest, 3, found);

		}
		return found!=result ? false : found;
	}
	
	
	/// <summary>
	/// True when wp1 and wp2 are each the first hit on one of the four axis rays from target, such
	/// as wp1 straight ahead and wp2 behind; since each ray reports only its first hit, both cannot
	/// come from the same ray.
	/// </summary>
	public static Boolean isInBetweenWaypoints(Transform target, Transform wp1, Transform wp2, LayerMask layermask)
	{
		bool wp1found = false;
		bool wp2found = false;
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast (target.position, Vector3.forward, out hit, System.Single.PositiveInfinity, layermask)){
			if (hit.collider.gameObject.transform == wp1) wp1found = true;
			if (hit.collider.gameObject.transform == wp2) wp2found = true;
		}
		if (Physics.Raycast (target.position, Vector3.right, out hit, System.Single.PositiveInfinity, layermask)){
			if (hit.collider.gameObject.transform == wp1) wp1found = true;
			if (hit.collider.gameObject.transform == wp2) wp2found = true;
		}
		if (Physics.Raycast (target.position, Vector3.back, out hit, System.Single.PositiveInfinity, layermask)){
			if (hit.collider.gameObject.transform == wp1) wp1found = true;
			if (hit.collider.gameObject.transform == wp2) wp2found = true;
		}
		if(Physics.Raycast (target.position, Vector3.left, out hit, System.Single.PositiveInfinity, layermask)){
			if (hit.collider.gameObject.transform == wp1) wp1found = true;
			if (hit.collider.gameObject.transform == wp2) wp2found = true;
		}
		return (wp1found && wp2found);
	}
	
	
	virtual public void Main()
	{

	}
}
