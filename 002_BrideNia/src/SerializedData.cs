/*
 * Wraps a single string for serialization. The two-argument constructor reads it from the "Data"
 * key and SetObjectData writes it under that same key, so the two names must match.
 */
using System;
using System.Runtime.Serialization;

namespace BrideNia
{
    [Serializable]
    public class SerializedData
    {
        public string data = String.Empty;

        public SerializedData()
        {
            data = String.Empty;
        }

        public SerializedData(SerializationInfo info, StreamingContext ctxt)
        {
            data = (String)info.GetValue("Data", typeof(String));
        }
        public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Data", data);
        }

    }
}
