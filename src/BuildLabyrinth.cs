/*
 * Builds a grid maze from a generated string, spawns a ghost and a pacman on random waypoints, and
 * spawns the ghost again after a delay once it is gone. Start runs LabyrinthGenerator, with sizes
 * from a GameOptions object when one exists. buildLaby then turns each character into walls,
 * ground, pellets and waypoints, which the spawns need. The pellet totals it writes to static
 * fields of Pellet and PowerPellet are read by the rule conditions and by win. The static win,
 * loose and restart end a game by destroying GameOptions and loading the start menu.
 */
using UnityEngine;

[System.Serializable]
public class TwoInt{
	public int firstInt,secondInt;
}

[System.Serializable]
[RequireComponent(typeof(LabyrinthGenerator))]
public partial class BuildLabyrinth : MonoBehaviour {
	
	public float ghostRespawnTime = 10f;
	public float ghostRespawnTimeLeft = 10;
	public GameObject instantiatedGhost;
	public GameObject instantiatedPacman;
	
	public Transform ghostFT;
	
	public LabyrinthGenerator labyrinthGen;
	
	public GameObject ground;
	public GameObject wall;
	public GameObject boxWall;
	
	public GameObject pillair;
	public GameObject pellet;
	public GameObject powerPellet;
	public GameObject pacman,pacman_player;
	public GameObject ghost;
	
	public GameObject wayPoint;
	
    public GameObject wayPointsParentObject;
	public GameObject enviromentParentObject;
	
	public GameObject miniMapCam;
	
	public string labyrinthString;
	
	public Vector3 labyrinthOffset;

	private int pelletCount,startPosisitonPellet;
	/// <summary>
	/// wallWidth is the grid spacing, taken from the wall prefab's x scale.
	/// </summary>
	private float wallWidth,pillairWidth,boxWallDimension;
	
	public float timeExpired;
	
	
	/// <summary>
	/// Order matters here. buildLaby must fill wayPointsParentObject before either spawn,
	/// spawnPlayer runs after spawnGhost so it avoids the ghost's waypoint, and the ghost is
	/// messaged last, after both exist.
	/// </summary>
	void Start () {
		wallWidth=wall.transform.localScale.x;
		pillairWidth=pillair.transform.localScale.x;
		boxWallDimension=wall.transform.localScale.x;
		
		labyrinthString=
		"###########\n"+
		"###########\n"+
		"## #     ##\n"+
		"## # ### ##\n"+
		"## #   # ##\n"+
		"## # ### ##\n"+
		"##   # # ##\n"+
		"## ### # ##\n"+
		"##   #   ##\n"+
		"###########\n"+
		"###########\n";
		
		MyGameOptions options;
		//get labyrinth Options
		if(GameObject.Find("GameOptions")!=null){
			options = (MyGameOptions)GameObject.Find("GameOptions").GetComponent("MyGameOptions");
			labyrinthGen.run(options.labyrinthSizeX,options.labyrinthSizeY);
		}else{
			labyrinthGen.run();
		}
			
		labyrinthString=labyrinthGen.labyrinth_string;
		
		buildLaby(labyrinthString);
		spawnGhost();
		spawnPlayer();
		
		// These are the same three messages, in the same order, that FixedUpdate sends after a
		// respawn.
		instantiatedGhost.SendMessage("addAllAccessibleWPs");
		instantiatedGhost.SendMessage("doStrategy");
		instantiatedGhost.SendMessage("setTargetToNextWpTowardsFinalTarget");
		print("Labyrinth:\n"+labyrinthString);
		
		//enable timeScale
		Time.timeScale=1;
	}
		
	
	void FixedUpdate(){
		
		// Inside FixedUpdate Time.deltaTime gives the fixed step, so this sums game seconds.
		timeExpired+=Time.deltaTime;
		
		// The ghost is looked up by its clone name each step, and the countdown runs while none
		// exists. With a 10 second delay and a 0.02 second step, it spawns after 500 steps.
		if(GameObject.Find("Ghost(Clone)")==null){
			ghostRespawnTimeLeft-=Time.deltaTime;
			if(ghostRespawnTimeLeft<=0){
				spawnGhost();
				instantiatedGhost.SendMessage("addAllAccessibleWPs");
			    instantiatedGhost.SendMessage("doStrategy");
			    instantiatedGhost.SendMessage("setTargetToNextWpTowardsFinalTarget");
				ghostRespawnTimeLeft=ghostRespawnTime;
			}
		}
		
	}

	/// <summary>
	/// Only '#' blocks; every other character, space included, is a way cell.
	/// </summary>
	public virtual bool isCharWalkable(char c){
		return c!="#"[0];
	}
	
	/// <summary>
	/// Builds the maze from its string: a wall on every '#', and on every way cell the ground, a pellet
	/// (a power pellet on a dead end) and, where waypointCheck allows, a waypoint linked to its
	/// neighbours. Line iz lies at -iz*wallWidth, so a later line is further south.
	/// </summary>
	public virtual void buildLaby(string labyrinth){
		// Trimming newlines keeps the final '\n' from making an empty last line. spaces is indexed
		// [column, line], and every line must be at least as long as the first.
		string[] lines=labyrinth.Trim("\n"[0]).Split("\n"[0]);
		char[,] spaces=new char[lines[0].Length,lines.Length];
		for(int iz=0;iz<lines.Length;iz++){
			for(int ix=0;ix<lines[0].Length;ix++){
				spaces[ix,iz]=lines[iz][ix];
			}
		}
		pelletCount=0;
		int powerPelletCount=0;
		for(int iz=0;iz<lines.Length;iz++){
			for(int ix=0;ix<lines[0].Length;ix++){
				// Example: with wallWidth 2, cell ix 3, iz 1 lies at labyrinthOffset plus (6, 0,
				// -2).
				Vector3 position=labyrinthOffset+new Vector3(ix*wallWidth,0,-iz*wallWidth);
				if(!isCharWalkable(spaces[ix,iz])){
					place(wall,position,enviromentParentObject);
					continue;
				}
				// Ground goes one wallWidth lower, while pellets and waypoints stay at cell
				// height.
				place(ground,position-new Vector3(0,wallWidth,0),enviromentParentObject);
				if(powerPelletCheck(ix,iz,spaces)){
					place(powerPellet,position,enviromentParentObject);
					powerPelletCount++;
				}else{
					place(pellet,position,enviromentParentObject);
				}
				// This counts power pellets too, so pelletsLeft starts at all pellets, and win
				// subtracts the power ones from it.
				pelletCount++;
				if(waypointCheck(ix,iz,spaces))place(wayPoint,position,wayPointsParentObject);
			}
		}
		Transform waypoints=wayPointsParentObject.transform;
		// This runs after the loops, so each waypoint is told the final number of waypoints.
		for(int i=0;i<waypoints.GetChildCount();i++){
			((Waypoint_SendMessage)waypoints.GetChild(i).GetComponent("Waypoint_SendMessage")).addAllWPs(waypoints.GetChildCount());
		}
		// The counts of this game; every power pellet adds itself to powerPelletsLeft in its Start.
		Pellet.pelletCountThisGame=pelletCount;
		Pellet.pelletsLeft=pelletCount;
		PowerPellet.powerPelletCountThisGame=powerPelletCount;
		PowerPellet.powerPelletsLeft=0;
	}
	
	GameObject place(GameObject prefab, Vector3 position, GameObject parent){
		GameObject placed=(GameObject)Instantiate(prefab,position,prefab.transform.rotation);
		placed.transform.parent=parent.transform;
		return placed;
	}
	
	/// <summary>
	/// The ghost starts on a waypoint that the pacman is not on; with game options it plays the rule
	/// set of their difficulty, else the one of its prefab.
	/// </summary>
	public virtual void spawnGhost(){
		Transform start=randomWaypoint(instantiatedPacman);
		instantiatedGhost=(GameObject)Instantiate(ghost,start.position,ghost.transform.rotation);
		GameObject gameOptions=GameObject.Find("GameOptions");
		if(gameOptions!=null){
			MyGameOptions options=(MyGameOptions)gameOptions.GetComponent("MyGameOptions");
			LookRotation_TowardsTarget ai=(LookRotation_TowardsTarget)instantiatedGhost.GetComponent("LookRotation_TowardsTarget");
			// Difficulty 0, 1 and 2 each pick a rule set; any other value keeps the prefab's.
			if(options.difficulty==0)ai.ruleSet=options.ruleSet_Easy;
			if(options.difficulty==1)ai.ruleSet=options.ruleSet_Experiment1;
			if(options.difficulty==2)ai.ruleSet=options.ruleSet_Experiment2;
		}
	}
	
	/// <summary>
	/// With game options a person plays (pacman_player), else the computer (pacman); it starts on a
	/// waypoint that the ghost is not on.
	/// </summary>
	public virtual void spawnPlayer(){
		GameObject player=pacman;
		if(GameObject.Find("GameOptions")!=null)player=pacman_player;
		Transform start=randomWaypoint(instantiatedGhost);
		instantiatedPacman=(GameObject)Instantiate(player,start.position,player.transform.rotation);
	}
	
	/// <summary>
	/// Draws waypoints at random until one differs from the waypoint that other stands in; with
	/// other null, the first draw is kept. It needs at least one waypoint besides other's in order
	/// to return.
	/// </summary>
	Transform randomWaypoint(GameObject other){
		Transform waypoints=wayPointsParentObject.transform;
		Transform waypoint;
		do{
			waypoint=waypoints.GetChild(UnityEngine.Random.Range(0,waypoints.GetChildCount()));
		}while(other!=null && LookRotation_TowardsTarget.isInsideWaypointBounds(other.transform.position)==waypoint);
		return waypoint;
	}
	
	/// <summary>
	/// Counts the sides of the cell that are '#' or lie past the grid edge; three or four such
	/// sides make a dead end. Example: walls east, south and west with an open north give 3, so the
	/// cell gets a power pellet. It compares with '#' directly, so an override of isCharWalkable
	/// does not change this count.
	/// </summary>
	public virtual bool powerPelletCheck(int ix,int iz, char[,] spacesToCheck){
		if(isCharWalkable(spacesToCheck[ix,iz])){
			int countOfWalkableNeigbourSpaces=0;
			char[,] surroundingSpaces=new char [3,3];
			if(ix<(int)spacesToCheck.GetLength(0)-1){
				//east
				if(spacesToCheck[ix+1,iz]== "#"[0])countOfWalkableNeigbourSpaces++;
			}else {/*boarder*/countOfWalkableNeigbourSpaces++;}
			if(iz<(int)spacesToCheck.GetLength(1)-1){
				//south
				if(spacesToCheck[ix,iz+1]== "#"[0])countOfWalkableNeigbourSpaces++;
			}else {/*boarder*/countOfWalkableNeigbourSpaces++;}
			if(ix>0){
				//west
				if(spacesToCheck[ix-1,iz]== "#"[0])countOfWalkableNeigbourSpaces++;
			}else {/*boarder*/countOfWalkableNeigbourSpaces++;}
			if(iz>0){
				//north
				if(spacesToCheck[ix,iz-1]== "#"[0])countOfWalkableNeigbourSpaces++;
			}else {/*boarder*/countOfWalkableNeigbourSpaces++;}
			if(countOfWalkableNeigbourSpaces<3)return false;
			else return true;
		}
		else {/*wall*/return false;}
	}

	/// <summary>
	/// Puts the four neighbours into a 3 by 3 cross, reading cells past the edge as '#'. Every way
	/// cell gets a waypoint except the middle of a straight corridor.
	/// </summary>
	public virtual bool waypointCheck(int ix,int iz, char[,] spacesToCheck){
		if(isCharWalkable(spacesToCheck[ix,iz])){
			char[,] surroundingSpaces=new char [3,3];
			if(ix<(int)spacesToCheck.GetLength(0)-1){
				//east
				surroundingSpaces[2,1]= spacesToCheck[ix+1,iz];
			}else {/*boarder*/surroundingSpaces[2,1]="#"[0];}
			if(iz<(int)spacesToCheck.GetLength(1)-1){
				//south
				surroundingSpaces[1,2]= spacesToCheck[ix,iz+1];
			}else {/*boarder*/surroundingSpaces[1,2]="#"[0];}
			if(ix>0){
				//west
				surroundingSpaces[0,1]=spacesToCheck[ix-1,iz];
			}else {/*boarder*/surroundingSpaces[0,1]="#"[0];}
			if(iz>0){
				//north
				surroundingSpaces[1,0]=spacesToCheck[ix,iz-1];
			}else {/*boarder*/surroundingSpaces[1,0]="#"[0];}
			//now set character itselft
			surroundingSpaces[1,1]= spacesToCheck[ix,iz];
			
			// All four sides open means a crossing. The centre checks always hold, as the centre
			// was tested walkable above.
			if(isCharWalkable(surroundingSpaces[0,1])&&isCharWalkable(surroundingSpaces[1,1])&&isCharWalkable(surroundingSpaces[2,1])
			&&isCharWalkable(surroundingSpaces[1,0])&&isCharWalkable(surroundingSpaces[1,1])&&isCharWalkable(surroundingSpaces[1,2])){
					//crossing to the right site
					return true;
			}else if(isCharWalkable(surroundingSpaces[0,1])&&isCharWalkable(surroundingSpaces[1,1])&&isCharWalkable(surroundingSpaces[2,1])
			&&!isCharWalkable(surroundingSpaces[1,0])&&!isCharWalkable(surroundingSpaces[1,2])||
			 isCharWalkable(surroundingSpaces[1,0])&&isCharWalkable(surroundingSpaces[1,1])&&isCharWalkable(surroundingSpaces[1,2])
			&&!isCharWalkable(surroundingSpaces[0,1])&&!isCharWalkable(surroundingSpaces[2,1])){
					//space next to a corridor or a line
					return false;
			}else{
				// This covers corners, T-junctions and dead ends. Example: a cell open only north
				// and east is a corner, so true; a cell open west and east with walls north and
				// south is a corridor, so false.
				return true;
			}
		}else{
			/*wall*/return false;
		}
	}
	/// <summary>
	/// Needs a Player-tagged object with a MinimapOrientation/Minimap/Points child path holding a
	/// PointsDisplay.
	/// </summary>
	public static int getPoints(){
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject miniMap= player.transform.FindChild("MinimapOrientation").transform.FindChild("Minimap").transform.FindChild("Points").gameObject;
		PointsDisplay pd = (PointsDisplay)miniMap.GetComponent("PointsDisplay");
		return pd.points;
	}
	public static void win(){
		//calc points
		int pelletsLeft=Pellet.pelletsLeft-PowerPellet.powerPelletsLeft;
		BuildLabyrinth bl=(BuildLabyrinth)GameObject.Find("LabyrinthBuilder").GetComponent("BuildLabyrinth");
		int pelletPoints=((Pellet)bl.pellet.GetComponent("Pellet")).points;
		int powerPelletPoints=((Pellet)bl.powerPellet.GetComponent("Pellet")).points;
		int pelletsLeftPoints=pelletsLeft*pelletPoints;
		pelletsLeftPoints+=PowerPellet.powerPelletsLeft*powerPelletPoints;
		pelletsLeftPoints/=2;
		restart();
	}
	public static void loose(){
		restart();
	}
	public static void restart(){
		GameObject go=GameObject.Find("GameOptions");
		Destroy(go);
		Application.LoadLevel("StartMenu");
	}
}
