/*
 * Reads a sequence CSV in two phases: headings are sorted into stimulus, fault and expected-value
 * channel objects, then, when loadForExecution is true, each cached record is converted into the
 * per-record arrays those objects hold. ParseSequenceFile drives the sequence: it reads all
 * records once to count them, rewinds, dispatches each heading to a heading parser, merges fault
 * heading pairs, checks for a timestamp column and at least one channel, and finally calls
 * ParseFileRecords. The caller's three lists are filled in place; when loadForExecution is false
 * the record count stays 0, so only headings are checked and every array is empty.
 */
using LumenWorks.Framework.IO.Csv;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>
   /// The parser used to parse and validate a .CSV sequence description file.
   /// </summary>
   static class SequenceFileParser
   {
      static string expectedValuesHeading = "EXP";
      static string faultStateHeading = "FLT_STATE";
      static string faultValueHeading = "FLT_VALUE";
      static char expectedValuesDelimiter = ';';
      /// <summary>
      /// Each token is either digits only or a decimal number. Empty tokens also match; the
      /// heading's conversions refuse them as an invalid heading.
      /// </summary>
      static string expectedValuesTokenPattern = @"([0-9]*|\d*\.\d{1}?\d*)";
      /// <summary>
      /// The middle token of an expected-value heading must contain EXP(positive;negative;delay),
      /// for example EXP(0.5;0.25;2).
      /// </summary>
      static string expectedValuesPattern = expectedValuesHeading + @"\(" + expectedValuesTokenPattern + expectedValuesDelimiter + expectedValuesTokenPattern + expectedValuesDelimiter + expectedValuesTokenPattern + @"\)";
      /// <summary>
      /// Tagged headings take the form #TAG#ChannelName, so splitting on this marker gives an empty
      /// first token, the tag, and the channel name.
      /// </summary>
      static char specialHeadingMarker = '#';
      /// <summary>
      /// Compared with the extension after ToUpperInvariant, so .csv and .Csv are both accepted.
      /// </summary>
      static string csvFileExtension = ".CSV";
      static string timestampHeading = "timestamp";

      /// <summary>
      /// Helper method to parse and validate a sequence file in the .CSV format.
      /// </summary>
      /// <param name="path">Disk path to the sequence .CSV file.</param>
      /// <param name="stimulusChannels">List of StimulusChannelInfo to be populated with parsed channel
      /// headings and values.</param>
      /// <param name="faultChannels">List of FaultChannelInfo to be populated with parsed channel
      /// headings and values.</param>
      /// <param name="checkValueChannels">List of CheckChannelValuesInfo to be populated with parsed channel
      /// headings and values.</param>
      /// <param name="timestampValues">Array of longs to be populated with parsed timestamp values.</param>
      internal static void ParseSequenceFile(string path, List<StimulusChannelInfo> stimulusChannels, List<FaultChannelInfo> faultChannels, List<CheckChannelValuesInfo> checkValueChannels, out long[] timestampValues, bool loadForExecution)
      {
         FileInfo info = new FileInfo(path);
         if (info.Extension.ToUpperInvariant() != csvFileExtension)
         {
            throw new ArgumentException(Properties.Resources.InvalidFileType);
         }

         // FileShare.ReadWrite lets the file be read while another process has it open for
         // writing; the cached reader treats the first line as headings and keeps records in
         // memory so MoveToStart can rewind.
         using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
         using (StreamReader reader = new StreamReader(stream))
         using (CachedCsvReader csv = new CachedCsvReader(reader, true))
         {
            int numberOfHeadingFields;
            try
            {
               // An ArgumentException while the reader resolves its fields is reported as a
               // duplicate heading.
               numberOfHeadingFields = csv.FieldCount;
            }
            catch (ArgumentException)
            {
               throw new SequenceFileParseException(Properties.Resources.DuplicateHeading);
            }
            string[] headings = csv.GetFieldHeaders();
            long numberOfRecords = 0;
            if (loadForExecution)
            {
               try
               {
                  // A record with fewer fields than headings raises MissingFieldCsvException,
                  // rethrown with its record, field and position.
                  csv.ReadToEnd();
               }
               catch (MissingFieldCsvException e)
               {
                  throw new SequenceFileParseException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.MissingData, e.CurrentRecordIndex, e.CurrentFieldIndex, e.CurrentPosition));
               }

               // Record indices are zero-based, so a last index of 2 gives a count of 3; this
               // count sizes every per-record array.
               numberOfRecords = csv.CurrentRecordIndex + 1;
               if (numberOfRecords == 0)
               {
                  throw new SequenceFileParseException(Properties.Resources.NoChannelData);
               }
            }
            // ReadToEnd left the reader past the last record; rewinding lets ParseFileRecords
            // start again from the first one.
            csv.MoveToStart();

            int timestampIndex = -1;
            for (int i = 0; i < numberOfHeadingFields; i++)
            {
               if (headings[i].Equals(timestampHeading, StringComparison.OrdinalIgnoreCase))
               {
                  // If several headings match ignoring case, the last one's column is used.
                  timestampIndex = i;
               }
               else if (headings[i].Contains(specialHeadingMarker))
               {
                  // The fault tags are tested before EXP, so a fault heading whose channel name
                  // contains EXP still goes to the fault parser.
                  if (headings[i].Contains(faultStateHeading) || headings[i].Contains(faultValueHeading))
                  {
                     ParseFaultHeadings(headings, i, numberOfRecords, faultChannels);
                  }
                  else if (headings[i].Contains(expectedValuesHeading))
                  {
                     ParseCheckValueHeading(headings, i, numberOfRecords, checkValueChannels);
                  }
                  else
                  {
                     throw new SequenceFileParseException(Properties.Resources.UnsupportedHeadingTag);
                  }
               }
               else
               {
                  ParseChannelHeading(headings, i, numberOfRecords, stimulusChannels);
               }
            }

            // Runs only after every heading is parsed, because a FLT_STATE heading and its
            // FLT_VALUE partner may appear in either order anywhere in the row.
            CompactFaultChannels(faultChannels);

            if (timestampIndex == -1)
            {
               throw new SequenceFileParseException(Properties.Resources.MissingTimestamp);
            }

            if ((faultChannels.Count == 0) && (checkValueChannels.Count == 0) && (stimulusChannels.Count == 0))
            {
               throw new SequenceFileParseException(Properties.Resources.NoChannelHeading);
            }

            // Length 0 when not loading for execution.
            timestampValues = new long[numberOfRecords];

            if (loadForExecution)
            {
               ParseFileRecords(csv, timestampIndex, timestampValues, stimulusChannels, faultChannels, checkValueChannels);
            }
         }
      }

      private static void ParseChannelHeading(string[] headings, int index, long numberOfRecords, List<StimulusChannelInfo> stimulusChannels)
      {
         var stimulusChannel = new StimulusChannelInfo(headings[index], index, numberOfRecords);
         stimulusChannels.Add(stimulusChannel);
      }

      private static void ParseCheckValueHeading(string[] headings, int index, long numberOfRecords, List<CheckChannelValuesInfo> checkValueChannels)
      {
         // For "#EXP(0.5;0.25;2)#Out" the split gives "", "EXP(0.5;0.25;2)" and "Out"; a channel
         // name holding another '#' gives more than three tokens and is rejected.
         string[] tokenizedHeading = headings[index].Split(specialHeadingMarker);
         if ((tokenizedHeading.Length != 3) || !string.IsNullOrEmpty(tokenizedHeading[0]) ||
            string.IsNullOrEmpty(tokenizedHeading[2]) || !Regex.IsMatch(tokenizedHeading[1], expectedValuesPattern))
         {
            throw new SequenceFileParseException(Properties.Resources.InvalidExpectedValueHeading);
         }
         // Strips "EXP(" and then the closing parenthesis, so "EXP(0.5;0.25;2)" becomes
         // "0.5;0.25;2" and splits into three strings.
         string temp = tokenizedHeading[1].Remove(0, 4);
         string[] toleranceArray = temp.Remove(temp.Length - 1).Split(expectedValuesDelimiter);
         try
         {
            // The delay is parsed as a whole number and multiplied by 1000, so 2 becomes 2000; a
            // decimal delay such as 1.5 or an empty token fails conversion and is reported as an
            // invalid heading.
            var checkValueChannel = new CheckChannelValuesInfo(tokenizedHeading[2], index, Convert.ToDouble(toleranceArray[0], CultureInfo.InvariantCulture),
               Convert.ToDouble(toleranceArray[1], CultureInfo.InvariantCulture), Convert.ToInt64(toleranceArray[2], CultureInfo.InvariantCulture) * 1000, numberOfRecords);
            checkValueChannels.Add(checkValueChannel);
         }
         catch (Exception e) when (e is FormatException || e is OverflowException)
         {
            throw new SequenceFileParseException(Properties.Resources.InvalidExpectedValueHeading);
         }
      }

      private static string[] TokenizeFaultHeading(string heading)
      {
         string[] tokenizedHeading = heading.Split(specialHeadingMarker);
         // The tag must equal FLT_STATE or FLT_VALUE exactly, so extra text around it is rejected
         // here even though it passed the Contains test in ParseSequenceFile.
         if ((tokenizedHeading.Length != 3) || !string.IsNullOrEmpty(tokenizedHeading[0]) ||
            ((tokenizedHeading[1] != faultStateHeading) && (tokenizedHeading[1] != faultValueHeading)) ||
            (string.IsNullOrEmpty(tokenizedHeading[2])))
         {
            throw new SequenceFileParseException(Properties.Resources.InvalidFaultHeading);
         }
         return tokenizedHeading;
      }

      private static void ParseFaultHeadings(string[] headings, int index, long numberOfRecords, List<FaultChannelInfo> faultChannels)
      {
         string[] tokenizedHeading = TokenizeFaultHeading(headings[index]);
         int faultStateIndex, faultValueIndex;
         // Each heading yields its own entry with only one index set; -1 marks the other until
         // CompactFaultChannels merges the pair.
         if (tokenizedHeading[1] == faultStateHeading)
         {
            faultStateIndex = index;
            faultValueIndex = -1;
         }
         else
         {
            faultStateIndex = -1;
            faultValueIndex = index;
         }
         var faultChannel = new FaultChannelInfo(tokenizedHeading[2], faultStateIndex, faultValueIndex, numberOfRecords);
         faultChannels.Add(faultChannel);
      }

      /// <summary>
      /// Merges each same-named FLT_STATE and FLT_VALUE pair into the earlier entry and removes the
      /// later one: entries A(state 2, value -1) and A(state -1, value 3) become one A(state 2,
      /// value 3). A name with no partner fails as an invalid fault heading; two FLT_STATE or two
      /// FLT_VALUE entries for one name fail as a duplicate heading; a third entry of a name stays
      /// unpaired and later fails as invalid.
      /// </summary>
      private static void CompactFaultChannels(List<FaultChannelInfo> faultChannels)
      {
         for (int i = 0; i < faultChannels.Count; i++)
         {
            bool channelSeen = false;
            // The inner loop stops at the first match, so removing index j cannot skip an entry
            // still to be checked for this i.
            for (int j = i + 1; !channelSeen && (j < faultChannels.Count); j++)
            {
               if (faultChannels[i].ChannelName == faultChannels[j].ChannelName)
               {
                  channelSeen = true;
                  if ((faultChannels[i].FaultStateIndex == -1) && (faultChannels[j].FaultStateIndex != -1))
                  {
                     faultChannels[i].FaultStateIndex = faultChannels[j].FaultStateIndex;
                  }
                  else if ((faultChannels[i].FaultValueIndex == -1) && (faultChannels[j].FaultValueIndex != -1))
                  {
                     faultChannels[i].FaultValueIndex = faultChannels[j].FaultValueIndex;
                  }
                  else
                  {
                     throw new SequenceFileParseException(Properties.Resources.DuplicateHeading);
                  }
                  // Only entries after i are removed, so the outer loop's position stays valid.
                  faultChannels.RemoveAt(j);
               }
            }
            if (!channelSeen)
            {
               throw new SequenceFileParseException(Properties.Resources.InvalidFaultHeading);
            }
         }
      }

      private static void ParseFileRecords(CachedCsvReader csv, int timestampField, long[] timestampValues, List<StimulusChannelInfo> stimulusChannels, List<FaultChannelInfo> faultChannels, List<CheckChannelValuesInfo> checkValueChannels)
      {
         // Starting at -1 requires the first scaled timestamp to be 0 or more; each later one must
         // be strictly greater than the one before.
         long previousTimestampValue = -1;
         while (csv.ReadNextRecord())
         {
            try
            {
               // The timestamp is multiplied by 1000 and truncated toward zero, so 1.5 becomes
               // 1500 and 0.0011 becomes 1; values that truncate to the same number, such as
               // 0.0011 and 0.0012, fail the increasing check.
               timestampValues[csv.CurrentRecordIndex] = (long)(Convert.ToDouble(csv[timestampField], CultureInfo.InvariantCulture) * 1000);
               if (previousTimestampValue >= timestampValues[csv.CurrentRecordIndex])
               {
                  // Thrown inside the try so the catch below reports it with the same
                  // invalid-timestamp message.
                  throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidTimestampAt, csv.CurrentRecordIndex, timestampField));
               }
               previousTimestampValue = timestampValues[csv.CurrentRecordIndex];
            }
            catch (FormatException)
            {
               throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidTimestampAt, csv.CurrentRecordIndex, timestampField));
            }
            for (int i = 0; i < stimulusChannels.Count; i++)
            {
               try
               {
                  // Stimulus, fault-value and expected-value conversion failures leave this method
                  // as FormatException, while a bad fault state becomes
                  // SequenceFileParseException.
                  stimulusChannels[i].StimulusValues[csv.CurrentRecordIndex] = Convert.ToDouble(csv[stimulusChannels[i].StimulusIndex], CultureInfo.InvariantCulture);
               }
               catch (FormatException)
               {
                  throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidStimulusValueAt, csv.CurrentRecordIndex, stimulusChannels[i].StimulusIndex));
               }
            }
            for (int i = 0; i < faultChannels.Count; i++)
            {
               try
               {
                  // Convert.ToByte rejects values outside 0 to 255 as well as non-integers; both
                  // give the fault-state message below.
                  byte faultStateValue = Convert.ToByte(csv[faultChannels[i].FaultStateIndex], CultureInfo.InvariantCulture);
                  // the CSV is 1/0 for the BOOL to prevent empty lines and take the workload off of the test engineer to format
                  // the sequence files correctly, so we need to make sure that we are converting it correctly here to BOOL for
                  // VeriStand
                  if ((faultStateValue == 0) || (faultStateValue == 1))
                  {
                     // Converting the byte gives true for 1 and false for 0.
                     faultChannels[i].FaultStates[csv.CurrentRecordIndex] = Convert.ToBoolean(faultStateValue, CultureInfo.InvariantCulture);
                  }
                  else
                  {
                     // Values 2 to 255 parse as bytes but are still rejected, through the catch
                     // below.
                     throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidFaultStateAt, csv.CurrentRecordIndex, faultChannels[i].FaultStateIndex));
                  }
               }
               catch (Exception e) when (e is FormatException || e is OverflowException)
               {
                  throw new SequenceFileParseException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidFaultStateAt, csv.CurrentRecordIndex, faultChannels[i].FaultStateIndex));
               }
               try
               {
                  // Reads the FLT_VALUE column that CompactFaultChannels merged into this entry.
                  faultChannels[i].FaultValues[csv.CurrentRecordIndex] = Convert.ToDouble(csv[faultChannels[i].FaultValueIndex], CultureInfo.InvariantCulture);
               }
               catch (FormatException)
               {
                  throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidFaultValueAt, csv.CurrentRecordIndex, faultChannels[i].FaultValueIndex));
               }
            }
            for (int i = 0; i < checkValueChannels.Count; i++)
            {
               // With a scaled timestamp of 1500 and a stored delay of 2000, the delayed timestamp
               // is 3500.
               checkValueChannels[i].TimestampWithDelay[csv.CurrentRecordIndex] = timestampValues[csv.CurrentRecordIndex] + checkValueChannels[i].DelayInMicroseconds;
               try
               {
                  checkValueChannels[i].ExpectedValues[csv.CurrentRecordIndex] = Convert.ToDouble(csv[checkValueChannels[i].ExpectedValueIndex], CultureInfo.InvariantCulture);
               }
               catch (FormatException)
               {
                  throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidExpectedValueAt, csv.CurrentRecordIndex, checkValueChannels[i].ExpectedValueIndex));
               }
            }
         }
      }
   }
}
