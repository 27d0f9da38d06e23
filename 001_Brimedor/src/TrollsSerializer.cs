using System;
using System.IO;
using ProtoBuf.Meta;

/// <summary>
/// The project's protobuf serializer, over protobuf-net's runtime model.
/// </summary>
public class TrollsSerializer
{
	public void Serialize(Stream dest, object value)
	{
		RuntimeTypeModel.Default.Serialize(dest, value);
	}

	/// <summary>
	/// Merges into value when it is given, otherwise creates a new instance of type.
	/// </summary>
	public object Deserialize(Stream source, object value, Type type)
	{
		return RuntimeTypeModel.Default.Deserialize(source, value, type);
	}
}
