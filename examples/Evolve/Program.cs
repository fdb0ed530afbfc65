// The example of the rule-set evolution library (RuleSet, TxtWriter), in the current folder: it makes
// generation Gen0 when there is none, records each score given on the command line for the rule set
// now being played, and prints the newest generation and that rule set.
using System;
using System.IO;
using System.Xml.Serialization;

if (!Directory.Exists("Gen0")) {
	Directory.CreateDirectory("Gen0");
	for (int i = 0; i < 2 * TxtWriter.parentsForNextGenBreedCount; i++) {
		TxtWriter.saveRuleSet(RuleSet.generateRandom(), "Gen0/RuleSet" + i + ".txt");
	}
	TxtWriter.writeIndividuum("RuleSet0.txt");
}
foreach (string score in args) {
	TxtWriter.writeResults(int.Parse(score));
}
Console.WriteLine("Newest generation: " + TxtWriter.getLastGen());
Console.WriteLine("Rule set now played:");
new XmlSerializer(typeof(RuleSet)).Serialize(Console.Out, TxtWriter.getLastIndividuum());
Console.WriteLine();
