using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Antlr.Runtime;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ExpressionParser;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>
   /// Contains various utilities associated with sequence creation.
   /// </summary>
   public static class Utilities
   {
      /// <summary>
      /// The older file format versions that an upgrade step ships for; none yet.
      /// </summary>
      internal static readonly XMLVersionInfo[] MutationVersions = new XMLVersionInfo[0];

      internal const string SEQUENCE_EXTENSION = "nivsstimseq";
      internal const string VALID_FIRST_CHARACTER = "[_a-zA-Z]";
      internal const string VALID_AFTER_FIRST_CHARACTER = "[_a-zA-Z0-9]";
      internal const string VALID_IDENTIFIER = "^[_a-zA-Z][_a-zA-Z0-9]*$";

      private static string[] s_keywordList;

      /// <summary>
      /// Determines whether an identifier is valid.
      /// </summary>
      /// <param name="identifier">Specifies the identifier to be checked.</param>
      /// <returns>True if the identifier is valid; false, otherwise.</returns>
      public static bool IsValidIdentifier(string identifier)
      {
         if (string.IsNullOrEmpty(identifier))
         {
            return false;
         }

         // The pattern allows only ASCII letters, digits and underscore, and the first character
         // must not be a digit.
         if (Regex.IsMatch(identifier, VALID_IDENTIFIER))
         {
            // Identifiers can't be keywords. Keywords are, by definition, all lowercase.
            if (identifier.ToLower(CultureInfo.InvariantCulture) != identifier)
            {
               return true;
            }
            // An all-lowercase name in the keyword list (the lowercase operator names, true, false
            // and pi) is not valid.
            return Array.IndexOf(KeywordList(), identifier) < 0;
         }
         return false;
      }

      /// <summary>
      /// Retrieves a list of all VeriStand Real-Time Sequence keywords.
      /// </summary>
      /// <returns>An array of strings containing all VeriStand Real-Time Sequence keywords.</returns>
      public static string[] KeywordList()
      {
         // Built lazily without locking, so concurrent first calls may each build the array; the
         // results are the same.
         if (s_keywordList == null)
         {
            List<string> keywords = new List<string>();
            string[] operatorNames = Enum.GetNames(typeof(Operator));
            foreach (var name in operatorNames)
            {
               // Only the lowercase operator names count as keywords, which matches the lowercase
               // rule in IsValidIdentifier.
               if (name.ToLower(CultureInfo.InvariantCulture) == name)
               {
                  keywords.Add(name);
               }
            }
            keywords.Add("true");
            keywords.Add("false");
            keywords.Add("pi");
            s_keywordList = keywords.ToArray();
         }
         return s_keywordList;
      }

      /// <summary>
      ///    <para>Tests the given sequence file for validity. Use this method as a pre-check to prevent invalid sequence files 
      /// from being added to a project.</para> 
      ///    <para>The (simplified) validity requirements are:</para>
      ///    <list type="bullet">
      ///       <item>The file exists.</item>
      ///       <item>The file extension is .csv.</item>
      ///       <item>The file has a timestamp column and at least one channel column.</item>
      ///       <item>The file does not have duplicate channel names.</item>
      ///      <item>The file does not have any other parse errors (such as malformed .CSV files).</item>
      /// </list>
      /// </summary>
      /// <param name="path">Disk path to the .CSV sequence file.</param>
      /// <param name="parseException">Returned exception, if the file is invalid.</param>
      /// <returns>True if the file is valid; false, otherwise.</returns>
      public static bool IsValidSequenceFile(string path, out System.Exception parseException)
      {
         return IsValidSequenceFile(path, out parseException, true);
      }

      /// <summary>
      /// Converts a string to a valid identifier.
      /// </summary>
      /// <param name="identifier">Specifies the string to be converted.</param>
      /// <returns>A string containing the provided string converted to a valid identifier.
      /// </returns>
      /// <remarks>The caller is responsible for uniqueness.</remarks> 
      public static string ConvertToValidIdentifier(string identifier)
      {
         // Throws on null input, and an empty string fails later at identifier[0].
         StringBuilder result = new StringBuilder(identifier.Length * 2);  // x2 for some breathing room.
         if (IsValidIdentifier(identifier))
         {
            result.Append(identifier);
         }
         else
         {
            // First tries just prefixing an underscore, which handles names that only start with a
            // digit, for example "1abc" becomes "_1abc".
            string testIdentifier = '_' + identifier;
            if (IsValidIdentifier(testIdentifier))
            {
               result.Append(testIdentifier);
            }
            else
            {
               // convert to valid identifier
               char character = identifier[0];
               // When the first character is not a letter or underscore, an underscore is added in
               // front and the character itself is still processed by the loop.
               if (!Regex.IsMatch(character.ToString(), VALID_FIRST_CHARACTER))
               {
                  result.Append("_");
               }
               for (int i = 0; i < identifier.Length; i++)
               {
                  character = identifier[i];
                  if (Regex.IsMatch(character.ToString(), VALID_AFTER_FIRST_CHARACTER))
                  {
                     result.Append(identifier[i]);
                  }
                  else
                  {
                     character = identifier[i];
                     // Plus and minus are spelled out so that names such as "a+" and "a-" stay
                     // distinct; every other invalid character becomes an underscore. For example,
                     // "v-1 x" becomes "vMinus1_x".
                     switch (character)
                     {
                        case '+':
                           result.Append("Plus");
                           break;
                        case '-':
                           result.Append("Minus");
                           break;
                        default:
                           result.Append("_");
                           break;
                     }
                  }
               }
            }
         }
         return result.ToString();
      }

      /// <summary>
      /// Returns a KeyValuePair which contains the text of a specific Token in the first element, and the name of the token as defined by VeriStand's Expression Parser in the second element.
      /// </summary>
      /// <param name="expression">The expression to be parsed.</param>
      /// <returns>A KeyValuePair with token text in the the first element, and a Token's name in the second element.</returns>
      public static List<KeyValuePair<string, string>> ParseExpression(string expression)
      {
         var aTokenSource = new ExpressionParserv3Lexer(new ANTLRStringStream(expression));
         var aTokenStream = new CommonTokenStream(aTokenSource);
         var tokenList = new List<KeyValuePair<string, string>>();
         aTokenStream.Fill();
         foreach (var token in aTokenStream.GetTokens().Where(t => t.Type != CharStreamConstants.EndOfFile))
         {
            // The token type is used directly as an index into the parser's tokenNames table.
            tokenList.Add(new KeyValuePair<string, string>(token.Text, ExpressionParserv3Parser.tokenNames[token.Type]));
         }
         return tokenList;
      }

      internal static object CallArbitraryConstructor(Type type, object[] args)
      {
         return Activator.CreateInstance(type, args);
      }
      internal static bool IsValidSequenceFile(string path, out Exception parseException, bool loadForExecution)
      {
         List<StimulusChannelInfo> stimulusInfoList = new List<StimulusChannelInfo>();
         List<FaultChannelInfo> faultInfoList = new List<FaultChannelInfo>();
         List<CheckChannelValuesInfo> checkInfoList = new List<CheckChannelValuesInfo>();
         long[] timestampValues;

         parseException = null;
         bool result = true;
         // Any exception from parsing, including I/O errors, is returned through parseException
         // instead of being thrown.
         try
         {
            SequenceFileParser.ParseSequenceFile(path, stimulusInfoList, faultInfoList, checkInfoList, out timestampValues, loadForExecution);
         }
         catch (Exception e)
         {
            result = false;
            parseException = e;
         }
         return result;
      }
   }
}
