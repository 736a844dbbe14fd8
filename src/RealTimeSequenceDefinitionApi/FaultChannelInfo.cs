/*
 * Carries one fault channel of a sequence CSV, identified by name, with the column of its
 * FLT_STATE heading, the column of its FLT_VALUE heading, and per-record state and value arrays.
 * The parser first builds one instance per heading with the other index at -1, then merges each
 * same-named FLT_STATE and FLT_VALUE pair into one instance before writing record values through
 * the array getters.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>
   /// Holds a fault channel parsed from a sequence file together with its fault states and values.
   /// </summary>
   internal class FaultChannelInfo
   {
      private string channelName;
      /// <summary>
      /// -1 means no FLT_STATE column has been assigned yet; CompactFaultChannels fills it from the
      /// partner entry.
      /// </summary>
      private int faultStateIndex;
      private int faultValueIndex;
      /// <summary>
      /// True where the record's FLT_STATE cell is 1 and false where it is 0; the parser rejects
      /// any other cell value.
      /// </summary>
      private bool[] faultStates;
      private double[] faultValues;
      private string channelNameValidIdentifier;

      public FaultChannelInfo(string initialChanelName, int initialFaultStateIndex, int initialFaultValueIndex, long numberOfRecords)
      {
         channelName = initialChanelName;
         channelNameValidIdentifier = null;
         faultStateIndex = initialFaultStateIndex;
         faultValueIndex = initialFaultValueIndex;
         faultStates = new bool[numberOfRecords];
         faultValues = new double[numberOfRecords];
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

      public int FaultStateIndex
      {
         get
         {
            return faultStateIndex;
         }
         set
         {
            faultStateIndex = value;
         }
      }

      public int FaultValueIndex
      {
         get
         {
            return faultValueIndex;
         }
         set
         {
            faultValueIndex = value;
         }
      }

      public double[] FaultValues
      {
         get
         {
            return faultValues;
         }
         set
         {
            faultValues = value;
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

      public bool[] FaultStates
      {
         get
         {
            return faultStates;
         }
         set
         {
            faultStates = value;
         }
      }
   }
}
