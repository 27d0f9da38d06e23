using System;
using System.IO;

/// <summary>
/// Protobuf helpers: save data and request payloads travel as base64 strings.
/// </summary>
public static class Protobufs
{
	public static readonly TrollsSerializer Serializer = new TrollsSerializer();

	/// <summary>
	/// A null or empty string gives a new T; otherwise the data is read into a new T, so its
	/// initialisers hold for fields that were not stored.
	/// </summary>
	public static T ToData<T>(string base64) where T : class, new()
	{
		T data = new T();
		if (string.IsNullOrEmpty(base64)) {
			return data;
		}
		using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64))) {
			return (T)Serializer.Deserialize(stream, data, typeof(T));
		}
	}

	public static string ToBase64String<T>(T data)
	{
		using (MemoryStream stream = new MemoryStream()) {
			Serializer.Serialize(stream, data);
			return Convert.ToBase64String(stream.ToArray());
		}
	}
}
