using System;
using System.IO;

/// <summary>
/// Protobuf helpers: save data and request payloads travel as base64 strings.
/// </summary>
public static class Protobufs
{
	public static readonly TrollsSerializer Serializer = new TrollsSerializer();

	/// <summary>
	/// A null or empty string gives a new T; otherwise the data is read into a fresh instance, made
	/// as the contract says (with SkipConstructor no initialiser runs).
	/// </summary>
	public static T ToData<T>(string base64) where T : class, new()
	{
		if (string.IsNullOrEmpty(base64)) {
			return new T();
		}
		using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64))) {
			return (T)Serializer.Deserialize(stream, null, typeof(T));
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
