/*
 * Carries one plain channel column of a sequence CSV: its heading as the channel name, its column
 * position, and one double per data record. SequenceFileParser creates it for each heading that is
 * neither the timestamp nor tagged with '#', and fills StimulusValues record by record.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>
   /// Holds a stimulus channel parsed from a sequence file together with its values.
   /// </summary>
   internal class StimulusChannelInfo
   {
      private string channelName;
      /// <summary>
      /// Zero-based CSV column index read by ParseFileRecords for each record.
      /// </summary>
      private int stimulusIndex;
      private double[] stimulusValues;
      private string channelNameValidIdentifier;

      public StimulusChannelInfo(string initialChanelName, int initialStimulusIndex, long numberOfRecords)
      {
         channelName = initialChanelName;
         channelNameValidIdentifier = null;
         stimulusIndex = initialStimulusIndex;
         stimulusValues = new double[numberOfRecords];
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

      public int StimulusIndex
      {
         get
         {
            return stimulusIndex;
         }
         set
         {
            stimulusIndex = value;
         }
      }

      public double[] StimulusValues
      {
         get
         {
            return stimulusValues;
         }
         set
         {
            stimulusValues = value;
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
