using System.Collections.Generic;
using ES3Internal;
using UnityEngine.Scripting;

namespace ES3Types
{
    /// <summary>
    /// GameFlags keeps the whole progress in static fields, so those are what is written and read
    /// under the component's key.
    /// </summary>
    [Preserve]
    [ES3Properties("curLine", "frontLine", "flags", "sideFlags")]
    public class ES3UserType_GameFlags : ES3ObjectType
    {
        public static ES3Type Instance = null;

        public ES3UserType_GameFlags() : base(typeof(global::GameFlags))
        {
            Instance = this;
            priority = 1;
        }

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            writer.WriteProperty("curLine", global::GameFlags.curLine, ES3Type_int.Instance);
            writer.WriteProperty("frontLine", global::GameFlags.frontLine, ES3TypeMgr.GetOrCreateES3Type(typeof(global::EventName)));
            writer.WriteProperty("flags", global::GameFlags.flags, ES3TypeMgr.GetOrCreateES3Type(typeof(Dictionary<int, global::GameLogLine>)));
            writer.WriteProperty("sideFlags", global::GameFlags.sideFlags, ES3TypeMgr.GetOrCreateES3Type(typeof(global::SideFlags)));
        }

        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            // A field absent from the data keeps its current static value.
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "curLine":
                        global::GameFlags.curLine = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "frontLine":
                        global::GameFlags.frontLine = reader.Read<global::EventName>();
                        break;
                    case "flags":
                        global::GameFlags.flags = reader.Read<Dictionary<int, global::GameLogLine>>();
                        break;
                    case "sideFlags":
                        global::GameFlags.sideFlags = reader.Read<global::SideFlags>();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// The state is static, so the values are read in place and the GameFlags in the scene is
        /// returned.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var gameFlags = UnityEngine.Object.FindAnyObjectByType<global::GameFlags>();
            ReadObject<T>(reader, gameFlags);
            return gameFlags;
        }
    }
}
