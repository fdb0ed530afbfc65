using System;
using UnityEngine;

[Serializable]
public class LabyrinthGenerator : MonoBehaviour {
	// The same default size that MyGameOptions gives.
	public int labyrinthSizeX = 16;
	public int labyrinthSizeY = 16;
	
	public string labyrinth_string;
	
	public virtual void run() {
		run(labyrinthSizeX,labyrinthSizeY);
	}
	
	/// <summary>
	/// A new random maze: sizeY lines of sizeX characters, '#' wall and ' ' way, with two wall rows
	/// and columns around. Rooms sit on every second character inside the border and a random
	/// depth-first walk opens the wall between two rooms, so the way cells form one tree: every cell
	/// is reachable and there is no loop. An even size leaves a third wall row or column.
	/// </summary>
	public virtual void run(int sizeX, int sizeY) {
		char[,] spaces=new char[sizeX,sizeY];
		for(int iz=0; iz<sizeY; iz++) {
			for(int ix=0; ix<sizeX; ix++) {
				spaces[ix,iz]="#"[0];
			}
		}
		int roomsX=(sizeX-3)/2, roomsY=(sizeY-3)/2;
		bool[,] visited=new bool[roomsX,roomsY];
		int[] stackX=new int[roomsX*roomsY], stackY=new int[roomsX*roomsY];
		int stackCount=1;
		stackX[0]=UnityEngine.Random.Range(0,roomsX);
		stackY[0]=UnityEngine.Random.Range(0,roomsY);
		visited[stackX[0],stackY[0]]=true;
		spaces[2+2*stackX[0],2+2*stackY[0]]=" "[0];
		int[] stepX={0,1,0,-1}, stepY={-1,0,1,0};
		while(stackCount>0) {
			int x=stackX[stackCount-1], y=stackY[stackCount-1];
			int[] open=new int[4];
			int openCount=0;
			for(int direction=0; direction<4; direction++) {
				int nx=x+stepX[direction], ny=y+stepY[direction];
				if(nx>=0 && nx<roomsX && ny>=0 && ny<roomsY && !visited[nx,ny]) {
					open[openCount++]=direction;
				}
			}
			if(openCount==0) {
				stackCount--;
				continue;
			}
			int chosen=open[UnityEngine.Random.Range(0,openCount)];
			int rx=x+stepX[chosen], ry=y+stepY[chosen];
			visited[rx,ry]=true;
			spaces[2+2*x+stepX[chosen],2+2*y+stepY[chosen]]=" "[0];
			spaces[2+2*rx,2+2*ry]=" "[0];
			stackX[stackCount]=rx;
			stackY[stackCount]=ry;
			stackCount++;
		}
		labyrinth_string="";
		for(int iz=0; iz<sizeY; iz++) {
			for(int ix=0; ix<sizeX; ix++) {
				labyrinth_string+=spaces[ix,iz];
			}
			labyrinth_string+="\n";
		}
	}
}
