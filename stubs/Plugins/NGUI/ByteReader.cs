// Stand-in for NGUI's ByteReader: reads the rows of UTF-8 CSV bytes.
using System.Collections.Generic;
using System.Text;

public class ByteReader
{
	private readonly string _text;
	private int _position;

	public ByteReader(byte[] bytes)
	{
		_text = Encoding.UTF8.GetString(bytes);
		// Skips a byte order mark.
		_position = _text.Length > 0 && _text[0] == '\uFEFF' ? 1 : 0;
	}

	/// <summary>
	/// The next row, or null at the end. Quoted fields may hold separators, line breaks and
	/// doubled quotes.
	/// </summary>
	public List<string> ReadCSV(char separator)
	{
		if (_position >= _text.Length)
		{
			return null;
		}

		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		while (_position < _text.Length)
		{
			char c = _text[_position++];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (_position < _text.Length && _text[_position] == '"')
				{
					field.Append(c);
					_position++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == separator)
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && _position < _text.Length && _text[_position] == '\n')
				{
					_position++;
				}
				break;
			}
			else
			{
				field.Append(c);
			}
		}
		row.Add(field.ToString());
		return row;
	}
}
