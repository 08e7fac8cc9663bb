namespace NORLETEC.Framework.Extensions {
  using System.IO;
  using System.Runtime.Serialization.Json;
  using System.Text;

  static class JsonExtensions {
    /// <summary>
    /// Writes the object as JSON (UTF-8) with the data contract serializer, so [KnownType] lists
    /// and [IgnoreDataMember] marks on the type apply.
    /// </summary>
    public static string SerialToJSON<T>(this T source) {
      var serializer = new DataContractJsonSerializer(typeof(T));
      using (var stream = new MemoryStream()) {
        serializer.WriteObject(stream, source);
        return Encoding.UTF8.GetString(stream.ToArray());
      }
    }

    /// <summary>
    /// Reads an object of type T from JSON written as SerialToJSON writes it.
    /// </summary>
    public static T DeserialFromJSON<T>(this string json) {
      var serializer = new DataContractJsonSerializer(typeof(T));
      using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
        return (T)serializer.ReadObject(stream);
      }
    }
  }
}
