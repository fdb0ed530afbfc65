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
	private float wallWidth,pillairWidth,boxWallDimension;
	
	public float timeExpired;
	
	
	void Start () {
		wallWidth=wall.transform.localScale.x;
		pillairWidth=pillair.transform.localScale.x;
		boxWallDimension=wall.transform.localScale.x;
		
		// Placeholder layout only; it is always replaced by the generator output before building.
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
		
		// Order matters: the maze and waypoints must exist before the ghost is spawned, and the
		// ghost must exist before the messages below are sent to it.
		buildLaby(labyrinthString);
		spawnGhost();
		spawnPlayer();
		
		// The ghost first collects reachable waypoints, then picks a strategy, then takes its
		// first step toward the final target; reordering would leave it without a target.
		instantiatedGhost.SendMessage("addAllAccessibleWPs");
		instantiatedGhost.SendMessage("doStrategy");
		instantiatedGhost.SendMessage("setTargetToNextWpTowardsFinalTarget");
		print("Labyrinth:\n"+labyrinthString);
		
		//enable timeScale
		Time.timeScale=1;
	}
		
	
	void FixedUpdate(){
		
		timeExpired+=Time.deltaTime;
		
		// The ghost is found by its clone name, so the respawn countdown runs only while no ghost
		// instance exists.
		if(GameObject.Find("Ghost(Clone)")==null){
			ghostRespawnTimeLeft-=Time.deltaTime;
			// With the default 10 seconds and a 0.02 s fixed step, the ghost returns after about
			// 500 steps, then the timer is reset for the next loss.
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
	/// Counts the sides of a walkable cell that are wall or maze border; three or more means a dead
	/// end, which is where a power pellet may go.
	/// </summary>
	public virtual bool powerPelletCheck(int ix,int iz, char[,] spacesToCheck){
		if(isCharWalkable(spacesToCheck[ix,iz])){
			int countOfWalkableNeigbourSpaces=0;
			char[,] surroundingSpaces=new char [3,3];
			// Cells on the outer edge count their missing neighbour as a wall, so no index leaves
			// the array.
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
	/// A waypoint goes on every walkable cell except one lying inside a straight corridor, whether
	/// horizontal or vertical.
	/// </summary>
	public virtual bool waypointCheck(int ix,int iz, char[,] spacesToCheck){
		if(isCharWalkable(spacesToCheck[ix,iz])){
			char[,] surroundingSpaces=new char [3,3];
			// Out-of-range neighbours are treated as wall, as in the power pellet check.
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
			
			// All four neighbours open means a crossing.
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
				// Corners, T-junctions and dead ends all get a waypoint.
				return true;
			}
		}else{
			/*wall*/return false;
		}
	}
	/// <summary>
	/// Requires an object tagged Player that has the MinimapOrientation/Minimap/Points child path
	/// with a PointsDisplay.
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
		// Leftover pellets are worth half their value, e.g. 10 pellets at 10 points and 1 power
		// pellet at 50 give (100+50)/2 = 75.
		pelletsLeftPoints/=2;
		restart();
	}
	public static void loose(){
		restart();
	}
	/// <summary>
	/// Destroying the options object makes the start menu create a fresh one.
	/// </summary>
	public static void restart(){
		GameObject go=GameObject.Find("GameOptions");
		Destroy(go);
		Application.LoadLevel("StartMenu");
	}
}
