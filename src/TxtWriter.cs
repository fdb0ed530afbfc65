/*
 * Runs a genetic search over RuleSet objects stored on disk. Each generation lives in a folder
 * GenN that holds XML-serialized RuleSet0.txt, RuleSet1.txt and so on, plus a Results.txt log. The
 * log mixes separator lines, which name a RuleSet file, with one integer score line per game
 * played by that individual. writeResults appends scores until the current individual has
 * gamesPerIndividuum of them, then appends the next separator. Once every RuleSet file has had its
 * turn, it calls breedNextGen, which ranks all generations, crosses the best and fills a new
 * folder. Every helper finds the current generation again by probing folders, so nothing is cached
 * between calls.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class TxtWriter : MonoBehaviour
{
	//this should be on a non activ Gameobject, for triggering (cause in inspektor you can chang these values)
	[NonSerialized]
	public static int gamesPerIndividuum = 10;
	
	[NonSerialized]
	public static int parentsForNextGenBreedCount = 10;

	public void Start() {}

	public void Update() {}

	public static void write(string fileName, string text)
	{
		StreamWriter sw = null;
		// The file is created and then reopened by AppendText, so new and existing files take the
		// same append path; the message prints only on creation.
		if (!File.Exists(fileName)) 
		{
			sw = File.CreateText(fileName);
			print(fileName + " created.");
			sw.Close();
		}

		sw = File.AppendText(fileName);
		sw.WriteLine(text);
		sw.Close();
	}

	public static void read(string fileName)
	{
		if (File.Exists(fileName))
		{
			StreamReader sr = File.OpenText(fileName);
			for (string s = sr.ReadLine(); s != null; s = sr.ReadLine())
			{
				Debug.Log(s);
			} //end while
			sr.Close();
		}
		else
			print("Could not Open the file: "+fileName+" for reading.");
	}

	 //returns: "Gen2" (string)
	public static string getLastGen()
	{
		int genNum = 0;
		// Probes Gen0, Gen1 and so on until a folder is missing, so a gap ends the scan. With Gen0
		// to Gen2 present it returns "Gen2"; with no folder at all it returns "Gen-1".
		while (Directory.Exists("Gen"+genNum))
		{
			genNum ++;
		}
		
		return "Gen" + (genNum - 1);
	}

	//returns: 2 (int)
	public static int getLastGenNumber()
	{
		// Same scan as getLastGen, returning the number instead; -1 when Gen0 is missing.
		int genNum = 0;
		while (Directory.Exists("Gen"+genNum))
		{
			genNum ++;
		}

		return genNum - 1;
	}

	public static RuleSet getLastIndividuum()
	{
		string lastRulsetLine = null;
		if (File.Exists(getLastGen() + "/Results.txt"))
		{
			StreamReader sr = File.OpenText(getLastGen() + "/Results.txt");
			string nowLine = sr.ReadLine();
			while (nowLine != null)
			{
				// The last separator wins, so the result is the individual now being played; with
				// no separator, null is passed to loadRuleSet.
				if (isLineIndividuumSeperator(nowLine))
					lastRulsetLine = nowLine;
				
				nowLine = sr.ReadLine();
			} //end while

			sr.Close();
		}
		else
		{
			print("Could not Open the file: "+ getLastGen() +"/Results.txt"+" for reading.");
			return null;
		}

		return loadRuleSet(lastRulsetLine);
	}

	public static void writeResults(int points)
	{
		// Counts score lines after the last separator. With gamesPerIndividuum 10, the tenth score
		// is appended here and the eleventh call takes the else branch.
		if (lastIndividuumGamesPlayedCount() < gamesPerIndividuum)
		{	//more games of this individuum -> just write new points
			write(getLastGen() + "/Results.txt", points + string.Empty);
		}
		else
		{	//no more games of this individuum -> go to next individuum
	
			// The separators already logged equal the index of the next RuleSet file: after
			// RuleSet0 to RuleSet4, indiCount is 5 and RuleSet5.txt is tried. On this path the
			// points argument is not recorded.
			int indiCount = individuumCount ();
			if (File.Exists(getLastGen() + "/RuleSet"+indiCount+".txt")) 
			{
				writeIndividuum("RuleSet"+indiCount+".txt");
			} else {
				print ("generation completely evaluated");

				breedNextGen();

				// After breeding, the last generation is the new folder, whose Results.txt is
				// missing, so individuumCount returns 0 and its log starts with "RuleSet0.txt";
				// write creates the file.
				writeIndividuum("RuleSet"+individuumCount()+".txt");
				
				print ("GenCount: " + getLastGen());
			}
		}
	}

	public static void breedNextGen()
	{
		string genLast = getLastGen ();
		// Counts the RuleSet files of the last generation and indexes every older generation with
		// that same count.
		int individuumCnt = totalIndividuumCount();
		int genCount = totalGenCount();

		RuleSet[] allRuleSets = new RuleSet[individuumCnt * genCount];

		//loading RuleSets
		for (int iGen = 0; iGen < genCount; iGen++) 
		{
			for (int iInd = 0; iInd < individuumCnt; iInd++) {
				// Gen-major layout: with 20 individuals, Gen1 RuleSet3 sits at 1*20+3 = 23. The
				// averages use the same index, so the swaps below keep each pair aligned.
				allRuleSets [iGen * individuumCnt + iInd] = loadRuleSet (iGen, "/RuleSet" + iInd + ".txt");
			}
		} //end loading Rulesets

		//get points
		float[] allAveragePoints = new float[allRuleSets.Length];

		for (int iGen2 = 0; iGen2 < genCount; iGen2++) 
		{
			for (int iInd2 = 0; iInd2 < individuumCnt; iInd2++) {
				allAveragePoints [iGen2 * individuumCnt + iInd2] = averagePointsOfIndividuum (iGen2, iInd2);
			}
		} //end get points

		//sorting (after insertion), the highest average first
		for (int i = 0; i < allAveragePoints.Length; i++)
		{
			// Any later, larger value is swapped into position i, so it ends up holding the
			// maximum of the rest. The order is descending across all generations, not only the
			// last.
			for (int j = i; j < allAveragePoints.Length; j++)
			{
				if(allAveragePoints[i] < allAveragePoints[j])
				{
					float tempF = allAveragePoints[i];
					allAveragePoints[i] = allAveragePoints[j];
					allAveragePoints[j] = tempF;

					RuleSet tempRS = allRuleSets[i];
					allRuleSets[i] = allRuleSets[j];
					allRuleSets[j] = tempRS;
				}
			}
		} //end sorting

		//off print avrg of best in last Gen
		print ("best avrg: " + allAveragePoints [0]); 

		//crossover
		RuleSet[] bestRuleSets = new RuleSet[parentsForNextGenBreedCount];
		
		for (int i = 0; i<bestRuleSets.Length; i++)
			bestRuleSets[i] = allRuleSets[i]; //(just the same, i know)
		
		// Creating the folder makes getLastGen, getLastGenNumber and totalIndividuumCount point at
		// the new, empty generation, which save_AddRuleSet relies on for its numbering.
		Directory.CreateDirectory("Gen"+(getLastGenNumber()+1));

		RuleSet[] crossedRuleSets = new RuleSet[2];

		float mutationRate = 20f;

		for (int i = 0; i<bestRuleSets.Length; i++) 
		{
			int secondSuperRule = 0;
			while (true)
			{
				// With int arguments the upper bound is excluded, giving 0 to n-1; the retry
				// rejects pairing a parent with itself.
				secondSuperRule = UnityEngine.Random.Range (0, bestRuleSets.Length);
				if (secondSuperRule != i)
					break;
			}

			crossedRuleSets = RuleSet.crossover(bestRuleSets[i], bestRuleSets[secondSuperRule]);
			// Range(0, 100) yields 0 to 99 and <= 20 accepts 21 of them, so each child mutates
			// independently with a 21% chance.
			if (UnityEngine.Random.Range (0, 100) <= mutationRate)
			{
				crossedRuleSets[0].mutate();
				print ("mutated");
			}
			if (UnityEngine.Random.Range (0, 100) <= mutationRate)
			{
				crossedRuleSets[1].mutate();
				print ("mutated");
			}
			
			// Each call numbers its file by counting the RuleSet files already in the new folder,
			// so children become RuleSet0, RuleSet1 and so on in creation order.
			save_AddRuleSet(crossedRuleSets[0]);
			save_AddRuleSet(crossedRuleSets[1]);
		} //end crossover
	}

	public static RuleSet loadRuleSet(string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(RuleSet));
		// FileMode.Open throws if the file is missing; the path is resolved against the last
		// generation.
		Stream os = new FileStream("Gen"+getLastGenNumber() + "/" + fileName, FileMode.Open);
		RuleSet deserializedRuleSet = serializer.Deserialize(os) as RuleSet;
		os.Close();
		print ("Gen"+getLastGenNumber() + "/" + fileName);

		return deserializedRuleSet;
	}

	public static RuleSet loadRuleSet(int genNum, string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(RuleSet));
		Stream os = new FileStream("Gen"+genNum + "/" + fileName, FileMode.Open);
		RuleSet deserializedRuleSet = serializer.Deserialize(os) as RuleSet;
		os.Close();

		return deserializedRuleSet;
	}

	public static void saveRuleSet(RuleSet ruleSet,string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(RuleSet));
		// FileMode.Create truncates an existing file; the path is used as given, without a
		// generation folder.
		Stream os = new FileStream(fileName, FileMode.Create);
		serializer.Serialize(os, ruleSet);
		os.Close();
	}

	public static void save_AddRuleSet(RuleSet ruleSet)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(RuleSet));
		// The generation folder must already exist, as breedNextGen ensures before calling.
		Stream os = new FileStream("Gen"+getLastGenNumber() + "/RuleSet"+totalIndividuumCount()+".txt", FileMode.Create);
		serializer.Serialize(os, ruleSet);
		os.Close();
	}

	public static void writeIndividuum(string fileName)
	{
		TxtWriter.write(getLastGen () + "/Results.txt", fileName);
	}

	public static bool isLineIndividuumSeperator(string line)
	{
		// Any line containing ".txt" is a separator; every other line is read as a score.
		return (line.Contains(".txt"))?true:false;
	}

	public static int totalGamesPlayedCount()
	{
		// Counts every score line of the last generation across all individuals.
		if (File.Exists(getLastGen() + "/Results.txt"))
		{
			StreamReader sr = File.OpenText(getLastGen() + "/Results.txt");
			int gamesCount = 0;
			string nowLine = sr.ReadLine();
			while (nowLine != null)
			{
				if (!isLineIndividuumSeperator(nowLine))
					gamesCount ++; 
				nowLine = sr.ReadLine();

			} //end while
			sr.Close();

			return gamesCount;
		}
		else
		{
			print("Could not Open the file: "+ getLastGen() +"/Results.txt"+" for reading.");
			return 0;
		}
	}

	public static int totalIndividuumCount()
	{
		int rulesetCount = 0;
		// Stops at the first missing index, so RuleSet0 to RuleSet19 gives 20.
		while(File.Exists(getLastGen() + "/RuleSet"+rulesetCount+".txt"))
		{
			rulesetCount ++;
		}

		return rulesetCount;
	}

	public static int totalGenCount()
	{	
		int genCount = 0;
		while (Directory.Exists("Gen"+genCount))
		{
			genCount ++;
		}
		
		return genCount;
	}

	public static int individuumCount()
	{
		// Returns the number of separators, i.e. the individuals started in the last generation; 0
		// without a log.
		if (File.Exists(getLastGen() + "/Results.txt"))
		{
			StreamReader sr = File.OpenText(getLastGen() + "/Results.txt");
			int rulesetCount = 0;
			string nowLine = sr.ReadLine();
			while (nowLine != null)
			{
				if (isLineIndividuumSeperator(nowLine))
					rulesetCount ++;

				nowLine = sr.ReadLine();
			} //end while
			sr.Close();

			return rulesetCount;
		}
		else
		{
			print("Could not Open the file: "+ getLastGen() +"/Results.txt"+" for reading.");
			return 0;
		}
	}

	public static int lastIndividuumGamesPlayedCount()
	{
		if (File.Exists(getLastGen() + "/Results.txt"))
		{
			StreamReader sr = File.OpenText(getLastGen() + "/Results.txt");
			int gamesCount = 0;
			string nowLine = sr.ReadLine();
			while (nowLine != null)
			{
				// Resets at each separator, so only scores after the last one count.
				if (isLineIndividuumSeperator(nowLine))
					gamesCount = 0;
				else
					gamesCount ++;
				
				nowLine = sr.ReadLine();
			} //end while
			sr.Close();

			return gamesCount;
		}
		else
		{
			print("Could not Open the file: "+ getLastGen() +"/Results.txt"+" for reading.");
			return 0;
		}
	}

	public static float averagePointsOfIndividuum(int individuumNumber)
	{  //gets average points of given indiviuumNumber of the last gen
		if (File.Exists(getLastGen() + "/Results.txt"))
		{
			StreamReader sr = File.OpenText(getLastGen() + "/Results.txt");
			
			string nowLine = sr.ReadLine();
			// Starts at -1 so the first separator brings it to 0. Individual n owns the score
			// lines after the (n+1)th separator, up to the next separator, where the loop stops.
			// For the log RuleSet0.txt, 5, 7, RuleSet1.txt, 3 with n = 0, the result is (5+7)/2 =
			// 6.
			int computedRulesetCount = -1;
			int gamesCount = 0;
			float pointsAccu = 0;
		
			while (nowLine != null)
			{   //we go till the given RuleSet Number is exactly hit.
				if (computedRulesetCount == individuumNumber && !isLineIndividuumSeperator(nowLine))
				{   //while the given RuleSetNumber is reached and it is a point-field
					
					// int.Parse throws on a line that is neither a separator nor an integer.
					pointsAccu += int.Parse(nowLine);
					gamesCount++;
				}

				if (isLineIndividuumSeperator(nowLine) && computedRulesetCount == individuumNumber)
				{   //when it is a individumMarker and the ruleSetNumber is already correctly hit (second condition unnecessary but...)
					break;
				}
				if(isLineIndividuumSeperator(nowLine))
					computedRulesetCount++;

				nowLine = sr.ReadLine();
			} //end while

			// Float division: with no scores for that individual this is 0/0, which gives NaN.
			float pointsAverage = pointsAccu / gamesCount;
			sr.Close();

			return pointsAverage;
		}
		else
		{
			print("Could not Open the file: "+ getLastGen() +"/Results.txt"+" for reading.");
			return 0;
		}
	}

	public static float averagePointsOfIndividuum(int generationNum, int individuumNumber)
	{  //gets average points of given indiviuumNumber of the given gen
		// Same walk as the overload above, but on the given generation's log; breedNextGen uses
		// this one.
		if (File.Exists("Gen"+generationNum + "/Results.txt"))
		{
			StreamReader sr = File.OpenText("Gen"+generationNum + "/Results.txt");
			
			string nowLine = sr.ReadLine();
			int computedRulesetCount = -1;
			int gamesCount = 0;
			float pointsAccu = 0;
		
			while (nowLine != null)
			{   //we go till the given RuleSet Number is exactly hit.
				if (computedRulesetCount == individuumNumber && !isLineIndividuumSeperator(nowLine))
				{   //while the given RuleSetNumber is reached and it is a point-field

					pointsAccu += int.Parse(nowLine);
					gamesCount++;
				}
				
				if (isLineIndividuumSeperator(nowLine) && computedRulesetCount == individuumNumber)
				{   //when it is a individumMarker and the ruleSetNumber is already correctly hit (second condition unnecessary but...)
					break;
				}
				if(isLineIndividuumSeperator(nowLine))
					computedRulesetCount++;
				
				nowLine = sr.ReadLine();
			} //end while
			
			float pointsAverage = pointsAccu / gamesCount;
			print ("Gen"+generationNum+" indiv"+ individuumNumber + " avrg="+pointsAverage);
			sr.Close();
			
			return pointsAverage;
		}
		else
		{
			print("Could not Open the file: "+ generationNum +"/Results.txt"+" for reading.");
			return 0;
		}
	}
}
