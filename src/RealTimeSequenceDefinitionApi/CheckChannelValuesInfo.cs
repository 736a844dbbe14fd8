/*
 * Carries one expected-value column of a sequence CSV: its column index, the tolerances and delay
 * from its heading, and per-record expected values and delayed timestamps. The parser creates it
 * while reading headings and later writes into the arrays through the getters, which return the
 * arrays themselves, so those writes land in this object.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>
   /// Holds a checked channel parsed from a sequence file together with its expected values and tolerances.
   /// </summary>
   internal class CheckChannelValuesInfo
   {
      private string channelName;
      /// <summary>
      /// Zero-based CSV column of this channel's heading; each record's expected value is read from
      /// it.
      /// </summary>
      private int expectedValueIndex;
      private double positiveTolerance;
      private double negativeTolerance;
      /// <summary>
      /// Added to each record's scaled timestamp to give TimestampWithDelay; the parser passes the
      /// heading's delay times 1000, so a delay of 2 is stored as 2000.
      /// </summary>
      private long delayInMicroseconds;
      private long[] timestampWithDelay;
      private double[] expectedValues;
      /// <summary>
      /// Set to null by the constructor and changed only through its setter; nothing in this class
      /// derives it from the channel name.
      /// </summary>
      private string channelNameValidIdentifier;

      /// <summary>
      /// numberOfRecords fixes the length of both per-record arrays; it is 0 when the parser only
      /// validates headings, leaving both arrays empty.
      /// </summary>
      public CheckChannelValuesInfo(string initialChanelName, int initialExpectedValueIndex, double initialPositiveTolerance, double initialNegativeTolerance, long initialDelayInSeconds, long numberOfRecords)
      {
         channelName = initialChanelName;
         channelNameValidIdentifier = null;
         expectedValueIndex = initialExpectedValueIndex;
         positiveTolerance = initialPositiveTolerance;
         negativeTolerance = initialNegativeTolerance;
         delayInMicroseconds = initialDelayInSeconds;
         timestampWithDelay = new long[numberOfRecords];
         expectedValues = new double[numberOfRecords];
      }

      public string ChannelName
      {
         get
         {
            return channelName;
         }
         set
         {
            channelName = value;
         }
      }

      public int ExpectedValueIndex
      {
         get
         {
            return expectedValueIndex;
         }
         set
         {
            expectedValueIndex = value;
         }
      }

      public double PositiveTolerance
      {
         get
         {
            return positiveTolerance;
         }
         set
         {
            positiveTolerance = value;
         }
      }

      public double NegativeTolerance
      {
         get
         {
            return negativeTolerance;
         }
         set
         {
            negativeTolerance = value;
         }
      }

      public long DelayInMicroseconds
      {
         get
         {
            return delayInMicroseconds;
         }
         set
         {
            delayInMicroseconds = value;
         }
      }

      public long[] TimestampWithDelay
      {
         get
         {
            return timestampWithDelay;
         }
         set
         {
            timestampWithDelay = value;
         }
      }

      public double[] ExpectedValues
      {
         get
         {
            return expectedValues;
         }
         set
         {
            expectedValues = value;
         }
      }

      public string ChannelNameValidIdentifier
      {
         get
         {
            return channelNameValidIdentifier;
         }
         set
         {
            channelNameValidIdentifier = value;
         }
      }
   }
}
