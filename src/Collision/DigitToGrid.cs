/*
 * Turns a whole number from 0 to 999 into a boolean grid indexed [x, y], where y grows upward.
 * GetGrid clamps the number and splits the grid width into one, two or three digit slots. It asks
 * GetDigitGrid for a glyph sized to each slot and copies each glyph into its columns, leaving the
 * gap columns false. GetDigitGrid draws seven-segment-style bars and columns, and DrawDebugGrid
 * prints any such grid to the Unity log with the top row first.
 */
namespace DorreMex.Collision
{
	using UnityEngine;
    
    /// <summary>
    /// The members that do work are static, and an instance carries no state.
    /// </summary>
    public class DigitToGrid
	{
        public DigitToGrid()
        {}

        /// <summary>
        /// Gets the grid.
        /// </summary>
        /// <returns>The grid.</returns>
        /// <param name="number">Number to be converted (must be between 0 and 999).</param>
        /// <param name="width">Width of the grid, at most 12.</param>
        /// <param name="height">Height of the grid.</param>
		public static bool[,] GetGrid(int number, int width, int height)
		{
			// This grid is allocated before the digit count is known. The one-digit branch returns
			// its own grid instead, so this array is only filled for two- and three-digit numbers.
			bool [,] retVal = new bool[width, height];
			
			// Negative inputs become 0 and anything over 999 becomes 999, so the branches below
			// cover every value.
			number = Mathf.Clamp(number, 0, 999);
			// For every case after one digit, we need to split the width of the number to print
			if (number / 10 < 1)
				return GetDigitGrid(number, width, height);
			
			else if (number / 100 < 1)
			{
				// Deux chiffres sur ecran :
				int halfWidth = (width - 1) / 2;
				// For two digits, halfWidth = (width - 1) / 2 leaves at least one gap column.
				// Width 12 gives halfWidth 5 and widthMiddle 2, so the tens glyph fills columns
				// 0-4, columns 5-6 stay empty and the units glyph fills 7-11. Width 11 leaves a
				// single gap at column 5.
				int widthMiddle = width - 2 * halfWidth;
                
				// Because number is below 100 here, number / 10 is the tens digit. Both glyphs use
				// the full grid height.
				bool [,] gridLeft = GetDigitGrid(number / 10, halfWidth, height);
				bool [,] gridRight = GetDigitGrid(number % 10, halfWidth, height);
                
				for (int y = 0; y < height; y++)
				{
					// Left
					for (int x = 0; x < halfWidth; x++)
					{
						retVal[x, y] = gridLeft[x, y]; 
					}
					// Right
					for (int x = halfWidth + widthMiddle; x < width; x++)
					{						
						// Subtracting the left width and the gap maps grid column x back to column
						// 0 of the units glyph.
						retVal[x, y] = gridRight[x - halfWidth - widthMiddle, y];
					}
				}
            }
			else if (number / 1000 < 1)
			{
				// Trois chiffres sur ecran :
				int tilesPerDigit;
				int middle;

				// Width 12 gets 3 columns per digit with 1-column gaps, placing the digits at
				// columns 0-2, 4-6 and 8-10 and leaving column 11 empty.
				if (width == 12)
				{
					tilesPerDigit = 3;
					middle = 1;
				}
				else
				{
					// Each digit gets (width + 1) / 3 - 1 columns, and the leftover is split into
					// two equal gaps. Width 9 gives 2 columns per digit and middle = (9 - 6) / 2 =
					// 1, so the digits sit at 0-1, 3-4 and 6-7, and the odd leftover column 8
					// stays empty.
					tilesPerDigit = (width + 1) / 3 - 1;
					middle = (width - 3 * tilesPerDigit) / 2;
				}
				
				bool [,] gridLeft = GetDigitGrid(number / 100, tilesPerDigit, height);
				// number / 10 % 10 extracts the tens digit; for 407 it yields 0.
				bool [,] gridMiddle = GetDigitGrid(number / 10 % 10, tilesPerDigit, height);
				bool [,] gridRight = GetDigitGrid(number % 10, tilesPerDigit, height);
                
				for (int y = 0; y < height; y++)
				{
					// Left
					for (int x = 0; x < tilesPerDigit; x++)
					{
						
						retVal[x, y] = gridLeft[x, y];
					}
					// Middle
					for (int x = tilesPerDigit + middle; x < 2 * tilesPerDigit + middle; x++)
					{						
						retVal[x, y] = gridMiddle[x - tilesPerDigit - middle, y];
					}
					// Right
					for (int x = 2 * (tilesPerDigit + middle); x < 3 * tilesPerDigit  + 2 * middle; x++)
					{	
						retVal[x, y] = gridRight[x - 2 * (tilesPerDigit + middle), y];
					}
				}
			}
			
			return retVal;
		}
        
		public static bool[,] GetDigitGrid(int digit, int width, int height)
		{
			// Width and height must be at least 1, because the glyphs index column width - 1 and
			// row height - 1 directly.
			bool [,] digitGrid = new bool[width, height];
	
			int middleX;
			int middleY;
			int yOffset = 0;

	        // With an even height, row 0 is left blank (yOffset 1) so the glyph spans an odd
	        // number of rows and has a true middle row. Height 6 draws rows 1-5 with the bar at
	        // row 3, while height 5 draws rows 0-4 with the bar at row 2.
	        if (height % 2 == 0)
	        {
	            middleX = width / 2;
	            middleY = height / 2;
				yOffset = 1;
	        }
	        else
	        {
	            middleX = (width - 1) / 2;
	            middleY = (height - 1) / 2;
	            yOffset = 0;
            }
			// Row yOffset is the bottom of the glyph and row height - 1 is the top, matching
			// DrawDebugGrid, which prints the highest y first. For example, digit 7 draws only the
			// top row and the right column.
			switch (digit)
			{
				case 0:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
					}
					for (int y = yOffset; y < height; y++)
					{
						digitGrid[0, y] = true;
						digitGrid[width - 1, y] = true;
					}
					break;
				
				case 1:
					for (int y = yOffset; y < height; y++)
						digitGrid[middleX, y] = true;
					break;
				
				// The half columns meet at middleY: the left column runs from the bottom up to the
				// middle bar, and the right one from the middle bar up to the top.
				case 2:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y <= middleY; y++)
						digitGrid[0, y] = true;
					for (int y = middleY; y < height; y++)
						digitGrid[width - 1, y] = true;
					break;
				
				case 3:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y < height; y++)
						digitGrid[width - 1, y] = true;
					break;
				
				// Four has no top or bottom bar, and its left column only runs from the middle bar
				// upward.
				case 4:
					for (int x = 0; x < width; x++)
						digitGrid[x, middleY] = true;
					for (int y = middleY; y < height; y++)
						digitGrid[0, y] = true;
					for (int y = yOffset; y < height; y++)
						digitGrid[width - 1, y] = true;
					break;
				
				case 5:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y <= middleY; y++)
						digitGrid[width - 1, y] = true;
					for (int y = middleY; y < height; y++)
						digitGrid[0, y] = true;
					break;
				
				case 6:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y < height; y++)
						digitGrid[0, y] = true;
					for (int y = yOffset; y <= middleY; y++)
						digitGrid[width - 1, y] = true;
					break;
				
				case 7:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, height - 1] = true;
					}
					for (int y = yOffset; y < height; y++)
					{
						digitGrid[width - 1, y] = true;
					}
					break;
				
				case 8:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y < height; y++)
					{
						digitGrid[0, y] = true;
						digitGrid[width - 1, y] = true;
					}
					break;
				
				case 9:
					for (int x = 0; x < width; x++)
					{
						digitGrid[x, yOffset] = true;
						digitGrid[x, height - 1] = true;
						digitGrid[x, middleY] = true;
					}
					for (int y = yOffset; y < height; y++)
						digitGrid[width - 1, y] = true;
					for (int y = middleY; y < height; y++)
						digitGrid[0, y] = true;
					break;
				
				default:
					// Any value outside 0-9 throws, so callers must pass a single digit.
					throw new System.Exception("A digit was not passed to the function");
			}
			
			return digitGrid;
		}

        public static void DrawDebugGrid(bool[,] grid)
        {
			string debugString = string.Empty;
            // The loop runs y from the highest index down so the text shows the glyph upright, one
            // line per row, with X for true and a space for false.
            for (int y = grid.GetLength(1) - 1; y >= 0; y--)
            {
                for (int x = 0; x < grid.GetLength(0); x++)
                {
                  	if (grid[x, y])
                        debugString += "X";
                    else
                        debugString += " ";
                }
                debugString += "\n";
            }
            Debug.Log(debugString);
        }
	}
}
