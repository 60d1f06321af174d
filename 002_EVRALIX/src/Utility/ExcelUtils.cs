/*
 * Turns a 1-based column number into spreadsheet column letters; zero or negative input gives an
 * empty string.
 */
using System;

namespace EVRALIX.Utility
{
  public static class ExcelUtils
  {
    public static string GetExcelColumnName(int columnNumber)
    {
      int dividend = columnNumber;
      string columnName = String.Empty;

      while (dividend > 0)
      {
        // Subtracting 1 gives digits 0 to 25 with no zero letter: 28 yields modulo 1 ('B'),
        // dividend 1, then 'A', so "AB".
        int modulo = (dividend - 1) % 26;
        char c = Convert.ToChar(65 + modulo);

        columnName = c + columnName;
        dividend = (dividend - modulo) / 26;
      }

      return columnName;
    }
  }
}
