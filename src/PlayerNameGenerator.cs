/*
 * Builds random player names by joining two or three distinct words from a fixed list, then
 * capitalizing the first letter. The total stays at 12 characters or fewer. The word list is
 * static: it is filled on the first request and reused by every later call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlayerNameGenerator {

	private static List<string> firstNameSyllables = new List<string>();

	private static void CreateListOfFirstNameSyllables() {
		// Fun names
		firstNameSyllables.Add("magic");
		firstNameSyllables.Add("lethal");
		firstNameSyllables.Add("marvel");
		firstNameSyllables.Add("king");
		firstNameSyllables.Add("lord");
		firstNameSyllables.Add("sir");
		firstNameSyllables.Add("game");
		firstNameSyllables.Add("star");
		firstNameSyllables.Add("brzegorz");
		firstNameSyllables.Add("cherry");
		firstNameSyllables.Add("swag");
		firstNameSyllables.Add("annihilator");
		firstNameSyllables.Add("juicy");
		firstNameSyllables.Add("sweet");
		firstNameSyllables.Add("sugar");
		firstNameSyllables.Add("daddy");
		firstNameSyllables.Add("cocmic");
		firstNameSyllables.Add("galactic");
		firstNameSyllables.Add("boi");
		firstNameSyllables.Add("pepe");
		firstNameSyllables.Add("hercules");
		firstNameSyllables.Add("bush");
		firstNameSyllables.Add("bunny");
		firstNameSyllables.Add("eagle");
		firstNameSyllables.Add("adolf");
		firstNameSyllables.Add("pie");
		firstNameSyllables.Add("doge");
		firstNameSyllables.Add("jenkins");
		firstNameSyllables.Add("soft");
		firstNameSyllables.Add("twin");
		firstNameSyllables.Add("bigos");
		firstNameSyllables.Add("janusz");
	}

	private static string CreateNewName() {
		string newName = string.Empty;

		// Integer Range excludes its upper bound, so this is 2 or 3.
		int rndSyllableCount = UnityEngine.Random.Range(2, 4);

		// Picks come from a copy, so no word repeats and the shared list is left untouched.
		List<string> possibleSyllables = new List<string>(firstNameSyllables);

		int nameCharactersRemaining = 12;

		for (int i = 0; i < rndSyllableCount; i++) {
			int rndSyllableInd = UnityEngine.Random.Range(0, possibleSyllables.Count);

			nameCharactersRemaining -= possibleSyllables[rndSyllableInd].Length;
			newName += possibleSyllables[rndSyllableInd];

			possibleSyllables.RemoveAt(rndSyllableInd);

			// Drops words longer than the remaining budget, and j-- rechecks the slot that
			// RemoveAt just shifted into. Picking king (4 letters) leaves 8, so annihilator (11)
			// is dropped.
			for (int j = 0; j < possibleSyllables.Count; j++) {
				if (possibleSyllables[j].Length > nameCharactersRemaining) {
					possibleSyllables.RemoveAt(j);
					j--;
				}
			}

			// If no word fits, the name ends early. Picking annihilator leaves 1 character, so the
			// name is one word.
			if (possibleSyllables.Count <= 0)
				break;
		}

		// Only the first character is uppercased, so kingstar becomes Kingstar.
		return newName.Remove(1).ToUpper() + newName.Substring(1);
	}

	public static string GenerateNewPlayerName() {
		if (firstNameSyllables.Count <= 0)
			CreateListOfFirstNameSyllables();

		return CreateNewName();
	}
}
