using System;

public class CSVReader {

	/// <summary>
	/// Lines split at '\n' (a '\r' dropped), fields at ';'. The grid is [column, row], as wide as the
	/// widest line and one row taller than the number of lines, so a caller's loop up to
	/// GetLength(1) - 2 reads every row after the header of a file that ends in one newline.
	/// </summary>
	public string[,] SplitCsvGridSemi(string text){
		string[] lines = text.Split('\n');
		int width = 0;
		foreach(string line in lines)
			width = Math.Max(width, line.Split(';').Length);

		string[,] grid = new string[width, lines.Length + 1];
		for(int y = 0; y < lines.Length; y++){
			string[] fields = lines[y].TrimEnd('\r').Split(';');
			for(int x = 0; x < fields.Length; x++)
				grid[x, y] = fields[x];
		}
		return grid;
	}
}
