/*
 * Holds per-level progress as five parallel lists: stars, score, unlocked flag, try count and time
 * sum. The list constructor adopts the caller's lists, the array constructor copies into fresh
 * lists, and the parameterless one leaves all five empty, as serialization may need. A level's
 * index is the same in every list, but no constructor checks that the lengths match.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameData
{
	public List<int>	countStarsInLevel = new List<int>();
	public List<int>	scoreInLevel = new List<int>();
	public List<bool>	unLockedLevel = new List<bool>();
	public List<int>	levelTryCounter = new List<int>();
	public List<int>	levelTimeSum = new List<int>();
	
	/// <summary>
	/// The lists are stored as given, not copied, so later changes by the caller show up here too,
	/// and a null argument leaves that field null.
	/// </summary>
	public GameData(List<int> countStar,
					List<int> _scoreInLevel, 
					List<bool> lockLevel, 
					List<int> _levelTryCounter, 
					List<int> _levelTimeSum)
	{
		countStarsInLevel = countStar;
		unLockedLevel = lockLevel;
		scoreInLevel = _scoreInLevel;
		levelTryCounter = _levelTryCounter;
		levelTimeSum = _levelTimeSum;
	}
	
	public GameData(){}
	
	/// <summary>
	/// Each array is appended into the empty list made by its field initializer, so this object
	/// owns its copies; a null array throws as soon as its foreach runs.
	/// </summary>
	public GameData(int[] countStar, 
					int[] scores,
					bool[] lockLevel, 
					int[] _levelTryCounter, 
					int[] _levelTimeSum)
	{
		foreach (int item in countStar) 
		{
			this.countStarsInLevel.Add(item);
		}
		foreach (int item in scores) 
		{
			this.scoreInLevel.Add(item);
		}
		foreach (bool item in lockLevel) 
		{
			this.unLockedLevel.Add(item);
		}
		foreach (int item in _levelTryCounter) 
		{
			this.levelTryCounter.Add(item);
		}
		foreach (int item in _levelTimeSum) 
		{
			this.levelTimeSum.Add(item);
		}
	}
	
	/// <summary>
	/// Only the counts and elements of the star and unlock lists are printed; scores, tries and
	/// times are left out.
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;
		
		str += string.Format("Game data have countStarsInLevel.count = {0} and unLockedLevel.coun = {1} \n",
		                      		this.countStarsInLevel.Count, this.unLockedLevel.Count);
		str += "countStarsInLevel have element: \n";
		
		foreach (int item in this.countStarsInLevel) 
		{
			str += (item.ToString() + " \n");	
		}
		
		str += "unLockedLevel have element: \n";
		
		foreach (bool item in this.unLockedLevel) 
		{
			str += (item.ToString() + " \n");	
		}
		
		return str;
	}
}
