using System;
using System.Globalization;
using System.Text;

namespace Matrix.Workstation.History
{
  internal sealed class SqlQueryCommandParser
  {
    #region Public Methods
    /// <summary>
    /// Reads back only the shape that SqlQueryCommand.ToString writes, and returns null for any
    /// text it cannot parse.
    /// </summary>
    public SqlQueryCommand Parse(string sqlQuery)
    {
      int index = 0;
      index = FindToken(sqlQuery, "SELECT", index);
      if (index == -1)
      {
        return null; // the SELECT keyword is mandatory
      }
      index = FindToken(sqlQuery, "FROM", index);
      if (index == -1)
      {
        return null; // the FROM keyword is mandatory
      }

      // found token, now push the index into the next token
      string table = GetToken(sqlQuery, index, out index);
      if (table == null)
      {
        return null; // invalid table name
      }

      var result = new SqlQueryCommand(TrimName(table));
      if (index == -1)
      {
        return null;
      }

      // FindToken scans token by token, so WHERE is found only where it starts a token, never
      // inside a quoted value.
      index = FindToken(sqlQuery, "WHERE", index);
      if (index == -1)
        return result; // without any WHERE tokens, we don't need to parse anything more

      int newIndex;
      do
      {
        var nextToken = GetToken(sqlQuery, index, out index);
        // Skips the opening parenthesis that GetWhereClause puts around each predicate.
        string field = nextToken == "(" ? GetToken(sqlQuery, index, out index) : nextToken;

        string comparator = GetToken(sqlQuery, index, out index);
        if (comparator == "NOT") // "NOT LIKE" or "NOT BETWEEN"
        {
          comparator += " " + GetToken(sqlQuery, index, out index);
        }

        string value = GetToken(sqlQuery, index, out index);
        if (value == null || field == null)
        {
          return null; // a predicate is invalid, ignore the whole sql query command
        }

        // A range consumes the next "AND" as its upper bound separator before the loop looks for
        // the AND joining predicates.
        if (comparator.IndexOf("BETWEEN", StringComparison.InvariantCultureIgnoreCase) >= 0)
        {
          index = FindToken(sqlQuery, "AND", index);  // BETWEEN includes an AND, skip it
          string maxValue = GetToken(sqlQuery, index, out index);
          var predicateInverted = comparator.IndexOf("NOT", StringComparison.InvariantCultureIgnoreCase) >= 0;
          result.Predicates.Add(new SqlRangePredicate(TrimName(field),
            ParseValue(value, false), ParseValue(maxValue, false), predicateInverted));
        }
        else
        {
          var equalityOperator = ParseEqualityOperator(comparator);
          result.Predicates.Add(new SqlEqualityPredicate(TrimName(field),
            equalityOperator.Item1, ParseValue(value, equalityOperator.Item1 == SqlEqualityOperator.Contains), equalityOperator.Item2));
        }

        // find an extra predicate
        newIndex = FindToken(sqlQuery, "AND", index);
        index = newIndex;
      }
      while (newIndex >= 0); // end when last predicate has been parsed
      return result;
    }

    private static string TrimName(string token)
    {
      if (token.StartsWith("[", StringComparison.Ordinal) &&
          token.EndsWith("]", StringComparison.Ordinal))
      {
        return token
          .Substring(1, token.Length - 2); // trim the first and last character as they should contain [ and ]
      }
      return token;
    }

    /// <summary>
    /// Returns the index just past the matched token plus one, or -1 when it is missing or an
    /// unterminated quote or bracket appears first.
    /// </summary>
    private static int FindToken(string source, string token, int start)
    {
      // Stepping start by one after a non-matching token rescans from the next character, not the
      // next token.
      for (; start < source.Length; start++)
      {
        string nextToken = GetToken(source, start, out int newIndex);
        if (nextToken == null) return -1; // invalid token was found
        if (string.Equals(nextToken, token, StringComparison.InvariantCultureIgnoreCase))
        {
          return newIndex + 1; // FOUND a token that we want
        }
      }
      return -1; // did not find a token
    }

    /// <summary>
    /// Splits on spaces and parentheses; a leading [, # or ' switches to reading up to the matching
    /// closing character, so spaces inside stay in the token.
    /// </summary>
    private static string GetToken(string source, int start, out int index)
    {
      // decompose input string into tokens
      var result = new StringBuilder(); // allows us to pull in more than 1 character at a time
      for (int i = start; i < source.Length; i++)
      {
        var currentChar = source[i];
        if (result.Length == 0 && currentChar == ' ')
          continue;

        if (result.Length > 0
            && (currentChar == ' ' || currentChar == '(' || currentChar == ')'))
        {
          index = i;
          return result.ToString();
        }

        result.Append(currentChar);

        // check first character in our result string
        if (result.Length != 1) continue;

        if (result[0] == '[')
        {
          return GetWrappedToken(source, i, '[', ']', out index);
        }
        if (result[0] == '#')
        {
          return GetWrappedToken(source, i, '#', '#', out index);
        }
        if (result[0] == '\'')
        {
          return GetStringToken(source, i, out index);
        }
        // Parentheses are one-character tokens, so "(a" splits into "(" and "a".
        if (result[0] == '(' || result[0] == ')')
        {
          index = i + 1; // return next index, we only have 1 character token
          return result.ToString();
        }
      }
      // Reaching the end returns what was gathered, which is empty when only spaces remain.
      index = source.Length; // last index is source's length
      return result.ToString();
    }

    /// <summary>
    /// Returns the token including both wrapper characters; null means the closing character was
    /// never found.
    /// </summary>
    private static string GetWrappedToken(string source, int start, char startChar, char endChar, out int index)
    {
      //found beginning of wrapped token (we always use [] for column names and # for dates), find ending character
      int beginningIndex = -1;
      for (int i = start; i < source.Length; i++)
      {
        if (beginningIndex >= 0 && source[i] == endChar)
        {
          index = i + 1;
          return source.Substring(beginningIndex, i - beginningIndex + 1);
        }
        if (source[i] == startChar)
        {
          beginningIndex = i;
        }
      }

      //we did not find the end character, so this is an invalid token
      index = source.Length;
      return null;
    }

    private static string GetStringToken(string source, int start, out int index)
    {
      //found beginning of string token, find ending character
      int beginningIndex = -1;
      for (int i = start; i < source.Length; i++)
      {
        // A run of apostrophes closes the string only if its length is odd; an even run is doubled
        // escapes inside the value.
        if (beginningIndex >= 0 && source[i] == '\'') // ' is their string wrapper character
        {
          //we found another occurrence of ', now consume all the ', because 'it''s' is a valid token
          uint consecutiveApostrophes = 1u;
          for (int j = i + 1; j < source.Length; j++)
          {
            if (source[j] != '\'') break;
            consecutiveApostrophes++;
            i++;
          }
          // Example: 'it''s' has a run of 2 after "it", which is kept, and a run of 1 at the end,
          // which closes the string.
          if (consecutiveApostrophes % 2 == 1)
          {
            index = i + 1;
            return source.Substring(beginningIndex, i - beginningIndex + 1);
          }
        }
        if (beginningIndex == -1 && source[i] == '\'')
        {
          beginningIndex = i;
        }
      }

      //we did not find the end character, so this is an invalid token
      index = source.Length;
      return null;
    }

    /// <summary>
    /// The bool in the result is the inversion flag; unknown operators fall back to an inverted
    /// Equal.
    /// </summary>
    private static Tuple<SqlEqualityOperator, bool> ParseEqualityOperator(string token)
    {
      switch (token.ToUpperInvariant())
      {
        case ">":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Greater, false);
        case "<":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Less, false);
        case ">=":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.GreaterOrEqual, false);
        case "=":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Equal, false);
        case "<>":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Equal, true);
        case "<=":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.LessOrEqual, false);
        case "NOT LIKE":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Contains, true);
        case "LIKE":
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Contains, false);
        default:
          return new Tuple<SqlEqualityOperator, bool>(SqlEqualityOperator.Equal, true);
      }
    }

    /// <summary>
    /// Tokens that are not true, false, a #date# or a quoted string must be integers, or int.Parse
    /// throws.
    /// </summary>
    private static object ParseValue(string token, bool isContainEquality)
    {
      if (token.ToUpperInvariant() == "TRUE")
        return true;
      if (token.ToUpperInvariant() == "FALSE")
        return false;
      // Reads the date back in invariant format, as ToSqlValue writes it.
      if (token.StartsWith("#", StringComparison.Ordinal))
        return DateTime.Parse(token.Substring(1, token.Length - 2), CultureInfo.InvariantCulture);
      if (token.StartsWith("'", StringComparison.Ordinal))
      {
        token = token.Substring(1, token.Length - 2);

        // strip % from values in like predicates
        if (isContainEquality && token.StartsWith("%", StringComparison.Ordinal) &&
            token.EndsWith("%", StringComparison.Ordinal))
        {
          token = token.Substring(1, token.Length - 2);
        }

        //handle consecutive apostrophes

        string actualToken = string.Empty;
        // Turns each doubled apostrophe into one by skipping the character after it.
        for (int i = 0; i < token.Length; i++)
        {
          actualToken += token[i];
          if (token[i] == '\'')
          {
            i++;
            // skip the doubled apostrophe
          }
        }

        return actualToken;
      }
      return int.Parse(token);
    }
    #endregion
  }
}
