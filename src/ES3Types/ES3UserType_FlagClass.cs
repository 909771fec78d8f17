/*
 * Lets Easy Save 3 write and read a FlagClass as thirteen named properties, and wraps FlagClass[]
 * in an array type. WriteObject emits every field by name with the ES3Type for that field's type.
 * ReadObject<T>(reader, obj) walks whatever property names the data holds and assigns the matching
 * field. ReadObject<T>(reader) builds a fresh FlagClass and fills it through that same method.
 * Each constructor publishes itself through its static Instance, and the array type takes the
 * element type's Instance when it is built, so ES3UserType_FlagClass must be constructed first.
 */
using System.Collections.Generic;
using ES3Internal;
using UnityEngine.Scripting;

namespace ES3Types
{
    [Preserve]
    [ES3Properties("timeStamp", "stageFlags", "stageTalkLv", "waitEvent", "gottenFlag", "gottenTips", "frontStage", "stageNum", "focusNum", "turnCount", "score", "mode", "jzFlagment")]
    public class ES3UserType_FlagClass : ES3ObjectType
    {
        /// <summary>
        /// Set by the constructor and null until then; ES3UserType_FlagClassArray reads it when it
        /// is constructed.
        /// </summary>
        public static ES3Type Instance = null;

        public ES3UserType_FlagClass() : base(typeof(global::FlagClass))
        {
            Instance = this;
            priority = 1;
        }

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var flags = (global::FlagClass)obj;

            // The names written here must equal the case labels in ReadObject and the
            // ES3Properties list. A name changed on one side only is saved, but it falls to the
            // default branch and is skipped on load.
            writer.WriteProperty("timeStamp", flags.timeStamp, ES3Type_int.Instance);
            writer.WriteProperty("stageFlags", flags.stageFlags, ES3Type_boolArray.Instance);
            writer.WriteProperty("stageTalkLv", flags.stageTalkLv, ES3Type_intArray.Instance);
            // The lists and the DuggerMode enum take their ES3Type from
            // ES3TypeMgr.GetOrCreateES3Type, which looks one up or makes one for the given type.
            writer.WriteProperty("waitEvent", flags.waitEvent, ES3TypeMgr.GetOrCreateES3Type(typeof(List<global::EventName>)));
            writer.WriteProperty("gottenFlag", flags.gottenFlag, ES3TypeMgr.GetOrCreateES3Type(typeof(List<global::FlagmentInfo>)));
            writer.WriteProperty("gottenTips", flags.gottenTips, ES3TypeMgr.GetOrCreateES3Type(typeof(List<global::TipsInfo>)));
            writer.WriteProperty("frontStage", flags.frontStage, ES3Type_int.Instance);
            writer.WriteProperty("stageNum", flags.stageNum, ES3Type_int.Instance);
            writer.WriteProperty("focusNum", flags.focusNum, ES3Type_int.Instance);
            writer.WriteProperty("turnCount", flags.turnCount, ES3Type_int.Instance);
            writer.WriteProperty("score", flags.score, ES3Type_int.Instance);
            writer.WriteProperty("mode", flags.mode, ES3TypeMgr.GetOrCreateES3Type(typeof(global::DuggerMode)));
            writer.WriteProperty("jzFlagment", flags.jzFlagment, ES3Type_int.Instance);
        }

        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var flags = (global::FlagClass)obj;
            // Properties arrive in the order the data holds them. A field the data lacks is not
            // touched and keeps whatever obj already had.
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "timeStamp":
                        flags.timeStamp = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "stageFlags":
                        flags.stageFlags = reader.Read<bool[]>(ES3Type_boolArray.Instance);
                        break;
                    case "stageTalkLv":
                        flags.stageTalkLv = reader.Read<int[]>(ES3Type_intArray.Instance);
                        break;
                    case "waitEvent":
                        // No ES3Type is passed here, so the reader works from the generic argument
                        // List<EventName>.
                        flags.waitEvent = reader.Read<List<global::EventName>>();
                        break;
                    case "gottenFlag":
                        flags.gottenFlag = reader.Read<List<global::FlagmentInfo>>();
                        break;
                    case "gottenTips":
                        flags.gottenTips = reader.Read<List<global::TipsInfo>>();
                        break;
                    case "frontStage":
                        flags.frontStage = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "stageNum":
                        flags.stageNum = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "focusNum":
                        flags.focusNum = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "turnCount":
                        flags.turnCount = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "score":
                        flags.score = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "mode":
                        flags.mode = reader.Read<global::DuggerMode>();
                        break;
                    case "jzFlagment":
                        flags.jzFlagment = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    default:
                        // An unrecognised name is read past so the remaining properties still
                        // load.
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// Fields the data lacks keep the values FlagClass's constructor gives: stages 0-2 open,
        /// talk levels 0, empty lists, frontStage -1, mode Deete, other numbers 0.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var flags = new global::FlagClass();
            ReadObject<T>(reader, flags);
            return flags;
        }
    }

    /// <summary>
    /// Serializes FlagClass[] by handing each element to the element type it captured at
    /// construction.
    /// </summary>
    public class ES3UserType_FlagClassArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3UserType_FlagClassArray() : base(typeof(global::FlagClass[]), ES3UserType_FlagClass.Instance)
        {
            Instance = this;
        }
    }
}
