/*
 * Saves and loads a SideFlags as eight named Easy Save 3 properties: three floats, screenRatio,
 * the knownEvent list, testClear and two int arrays. It also wraps SideFlags[] in an array type.
 * WriteObject writes every field each time. ReadObject assigns only the properties the data
 * contains and skips unknown ones. The parameterless ReadObject starts from a new SideFlags, so
 * entries missing from the data fall back to that object's values.
 */
using System.Collections.Generic;
using ES3Internal;
using UnityEngine.Scripting;

namespace ES3Types
{
    [Preserve]
    [ES3Properties("BGMVol", "SEVol", "glyphSpeed", "screenRatio", "knownEvent", "testClear", "topScore", "topTurn")]
    public class ES3UserType_SideFlags : ES3ObjectType
    {
        /// <summary>
        /// Assigned in the constructor; the array type below reads it when it is constructed.
        /// </summary>
        public static ES3Type Instance = null;

        public ES3UserType_SideFlags() : base(typeof(global::SideFlags))
        {
            Instance = this;
            priority = 1;
        }

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var sideFlags = (global::SideFlags)obj;

            // Each name written must equal a case label in ReadObject; on a mismatch the value is
            // saved but skipped on load.
            writer.WriteProperty("BGMVol", sideFlags.BGMVol, ES3Type_float.Instance);
            writer.WriteProperty("SEVol", sideFlags.SEVol, ES3Type_float.Instance);
            writer.WriteProperty("glyphSpeed", sideFlags.glyphSpeed, ES3Type_float.Instance);
            writer.WriteProperty("screenRatio", sideFlags.screenRatio, ES3Type_int.Instance);
            writer.WriteProperty("knownEvent", sideFlags.knownEvent, ES3TypeMgr.GetOrCreateES3Type(typeof(List<global::EventName>)));
            writer.WriteProperty("testClear", sideFlags.testClear, ES3Type_bool.Instance);
            writer.WriteProperty("topScore", sideFlags.topScore, ES3Type_intArray.Instance);
            writer.WriteProperty("topTurn", sideFlags.topTurn, ES3Type_intArray.Instance);
        }

        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var sideFlags = (global::SideFlags)obj;
            // A setting missing from the data keeps the default of a new SideFlags: volumes -3.219,
            // glyphSpeed 0.02, screenRatio 1, knownEvent empty, 11 zeros in topScore and topTurn,
            // testClear false.
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "BGMVol":
                        sideFlags.BGMVol = reader.Read<float>(ES3Type_float.Instance);
                        break;
                    case "SEVol":
                        sideFlags.SEVol = reader.Read<float>(ES3Type_float.Instance);
                        break;
                    case "glyphSpeed":
                        sideFlags.glyphSpeed = reader.Read<float>(ES3Type_float.Instance);
                        break;
                    case "screenRatio":
                        sideFlags.screenRatio = reader.Read<int>(ES3Type_int.Instance);
                        break;
                    case "knownEvent":
                        sideFlags.knownEvent = reader.Read<List<global::EventName>>();
                        break;
                    case "testClear":
                        sideFlags.testClear = reader.Read<bool>(ES3Type_bool.Instance);
                        break;
                    case "topScore":
                        // The saved array replaces the default one whole, so a save holding fewer
                        // than 11 entries yields a shorter topScore.
                        sideFlags.topScore = reader.Read<int[]>(ES3Type_intArray.Instance);
                        break;
                    case "topTurn":
                        sideFlags.topTurn = reader.Read<int[]>(ES3Type_intArray.Instance);
                        break;
                    default:
                        // Names not listed here are read past so the other settings still load.
                        reader.Skip();
                        break;
                }
            }
        }

        protected override object ReadObject<T>(ES3Reader reader)
        {
            // Starting from a new SideFlags is what gives missing settings their defaults.
            var sideFlags = new global::SideFlags();
            ReadObject<T>(reader, sideFlags);
            return sideFlags;
        }
    }

    public class ES3UserType_SideFlagsArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3UserType_SideFlagsArray() : base(typeof(global::SideFlags[]), ES3UserType_SideFlags.Instance)
        {
            Instance = this;
        }
    }
}
