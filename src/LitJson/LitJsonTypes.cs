/*
 * Internal helpers for a JSON reader and writer: writer states, export and import delegates, and
 * member metadata.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray = 0,
        InObject = 1,
        NotAProperty = 2,
        Property = 3,
        Value = 4,
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    /// <summary>
    /// The public generic forms type the value, while the internal forms take object.
    /// </summary>
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    internal struct PropertyMetadata
    {
        /// <summary>
        /// MemberInfo is the common base of FieldInfo and PropertyInfo, so this one slot can hold
        /// either kind.
        /// </summary>
        public System.Reflection.MemberInfo Info;
        public bool IsField;
        public System.Type Type;
    }

    public delegate IJsonWrapper WrapperFactory();
}
