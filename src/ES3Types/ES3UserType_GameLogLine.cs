/*
 * Lets Easy Save 3 save and load a GameLogLine as its single timeLine property, a dictionary from
 * EventName to FlagClass, and wraps GameLogLine[] in an array type. Reading creates a new
 * GameLogLine and fills it through the same per-property switch used for existing objects.
 */
using System.Collections.Generic;
using ES3Internal;
using UnityEngine.Scripting;

namespace ES3Types
{
    [Preserve]
    [ES3Properties("timeLine")]
    public class ES3UserType_GameLogLine : ES3ObjectType
    {
        public static ES3Type Instance = null;

        public ES3UserType_GameLogLine() : base(typeof(global::GameLogLine))
        {
            Instance = this;
            priority = 1;
        }

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var logLine = (global::GameLogLine)obj;

            // The dictionary's ES3Type is looked up or created for Dictionary<EventName,
            // FlagClass> at each write.
            writer.WriteProperty("timeLine", logLine.timeLine, ES3TypeMgr.GetOrCreateES3Type(typeof(Dictionary<global::EventName, global::FlagClass>)));
        }

        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var logLine = (global::GameLogLine)obj;
            // Any property other than timeLine is skipped, so data with extra entries still loads
            // timeLine.
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "timeLine":
                        // Replaces the whole dictionary. When the data has no timeLine, the empty
                        // dictionary from the constructor stays.
                        logLine.timeLine = reader.Read<Dictionary<global::EventName, global::FlagClass>>();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
        }

        protected override object ReadObject<T>(ES3Reader reader)
        {
            var logLine = new global::GameLogLine();
            ReadObject<T>(reader, logLine);
            return logLine;
        }
    }

    public class ES3UserType_GameLogLineArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Receives ES3UserType_GameLogLine.Instance as it is at this moment, so that type must
        /// already exist.
        /// </summary>
        public ES3UserType_GameLogLineArray() : base(typeof(global::GameLogLine[]), ES3UserType_GameLogLine.Instance)
        {
            Instance = this;
        }
    }
}
