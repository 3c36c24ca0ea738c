/*
 * Internal LitJson helper types: the reader's position conditions, export and import callback
 * delegates, and member metadata built on reflection.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);

    internal struct PropertyMetadata
    {
        /// <summary>
        /// MemberInfo is the shared base of FieldInfo and PropertyInfo, so Info can hold either
        /// kind of member.
        /// </summary>
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
