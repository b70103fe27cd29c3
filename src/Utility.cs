using System;
using System.Collections.Generic;

public static class Utility {
	static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi" };

	/// <summary>
	/// Below 1,000 the whole number; from 1,000 on, thousands with two decimals cut, not rounded:
	/// 1234 gives "1.23K" and 2500000 gives "2.50M".
	/// </summary>
	public static string FormatNumber(long number){
		if(number < 1000)
			return number.ToString();

		long unit = 1;
		int suffix = 0;
		while(number / unit >= 1000){
			unit *= 1000;
			suffix++;
		}
		return (number / unit) + "." + (number / (unit / 100) % 100).ToString("00") + suffixes[suffix];
	}

	/// <summary>
	/// "1h 2m 5s" style with leading zero units left out; noSeconds leaves the seconds out, so 7200
	/// gives "2h 0m".
	/// </summary>
	public static string FormatSeconds(int seconds, bool noSeconds){
		int hours = seconds / 3600;
		int minutes = seconds % 3600 / 60;
		string text = "";
		if(hours > 0)
			text += hours + "h ";
		if(hours > 0 || minutes > 0)
			text += minutes + "m ";
		if(!noSeconds)
			text += seconds % 60 + "s";
		return text.Trim();
	}

	public static void SaveToKeyValues<K, V>(Dictionary<K, V> dict, ref List<K> keys, ref List<V> values){
		keys = new List<K>(dict.Keys);
		values = new List<V>(dict.Values);
	}

	public static Dictionary<K, V> GetFromKeyValues<K, V>(List<K> keys, List<V> values){
		var dict = new Dictionary<K, V>();
		for(int i = 0; i < keys.Count; i++)
			dict.Add(keys[i], values[i]);
		return dict;
	}

	/// <summary>A uniform long from min up to, not including, max.</summary>
	public static long LongRandom(long min, long max, Random rand){
		return rand.NextInt64(min, max);
	}
}
