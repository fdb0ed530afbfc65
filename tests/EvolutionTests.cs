/*
 * Runs the evolution bookkeeping through one generation in a fresh temporary current folder: four
 * random rule sets are saved to Gen0, each gets two game results, and the call after the last rule
 * set's games should breed Gen1.
 */
using System;
using System.IO;
using Xunit;

public class EvolutionTests {
	[Fact]
	public void WhenEveryRuleSetHasPlayedItsGamesTheNextGenerationIsBred() {
		using (new TempFolder()) {
			TxtWriter.gamesPerIndividuum = 2;
			TxtWriter.parentsForNextGenBreedCount = 2;
			Directory.CreateDirectory("Gen0");
			for (int i = 0; i < 4; i++) {
				TxtWriter.saveRuleSet(RuleSet.generateRandom(), "Gen0/RuleSet" + i + ".txt");
			}
			TxtWriter.writeIndividuum("RuleSet0.txt");
			for (int i = 0; i < 4; i++) {
				// Rule set i scores 100i and 100i + 50, an average of 100i + 25: rule set 2 gives
				// 225 and rule set 3 the best, 325.
				TxtWriter.writeResults(100 * i);
				TxtWriter.writeResults(100 * i + 50);
				if (i < 3) {
					// Its games are played: this call moves on to the next rule set.
					TxtWriter.writeResults(0);
				}
			}
			Assert.Equal("Gen0", TxtWriter.getLastGen());
			Assert.Equal(225, TxtWriter.averagePointsOfIndividuum(2));
			// Console output is captured to read the best average, and put back in finally.
			TextWriter before = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try {
				TxtWriter.writeResults(0);
			} finally {
				Console.SetOut(before);
			}
			// The parents are the rule sets with the highest averages.
			Assert.Contains("best avrg: 325", output.ToString());
			Assert.Equal("Gen1", TxtWriter.getLastGen());
			Assert.Equal(4, TxtWriter.totalIndividuumCount());
			Assert.Equal(new[] { "RuleSet0.txt" }, File.ReadAllLines("Gen1/Results.txt"));
			Assert.NotNull(TxtWriter.getLastIndividuum());
		}
	}
}
