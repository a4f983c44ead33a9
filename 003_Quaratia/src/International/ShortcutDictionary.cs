/*
 * Parses a text file that maps key combinations to menu key combinations, one mapping per line. On
 * the left side, '^' adds Control, '~' adds Alt, '[Name]' adds the AxKeys member of that name, and
 * a printable character adds its key. "::" switches to the right side, where the same tokens build
 * the menu key. '_' copies the left key, '#' comments out the rest of the line, and blanks are
 * ignored. At each line end a pair is stored if the left key is set and "::" was seen. A repeated
 * left key or a bad token stops parsing, returns null and sets error to "Error at line N: ...".
 * For example, "^~A::_" maps Control+Alt+A to itself.
 */
using System.IO;
using System.Text;
using Quaratia.Constants;
using Quaratia.IO;
using System;
using System.Collections.Generic;

namespace Quaratia.International
{
	public static class ShortcutDictionary
	{
		public static Dictionary<AxKeys, AxKeys> LoadFromFile(string fileName, out string error)
		{
			var input = File.OpenRead(fileName);
			var rtn = LoadFromStream(input, out error);
			input.Close();
			return rtn;
		}

		public static Dictionary<AxKeys, AxKeys> LoadFromStream(Stream input, out string error)
		{
			var rtn = new Dictionary<AxKeys, AxKeys>();
			var reader = new StreamReader(input, Encoding.UTF8);

			AxKeys key = AxKeys.None;
			var readMenuKeys = false;
			
			AxKeys menuKey = AxKeys.None;

			var lineCounter = 1;

			try
			{
				// The key check ends the loop only after the synthetic end-of-stream newline has
				// reset key to None.
				while (!reader.EndOfStream || key != AxKeys.None)
				{
					// At the end of the stream a pending line is closed as if by '\n', so a last
					// line without a newline still counts.
					var ch = reader.EndOfStream ? '\n' : (char)reader.Read();

					switch (ch)
					{
						case '[':
							if (!readMenuKeys)
							{
								key |= ReadKeyName(reader);
							}
							else
							{
								menuKey |= ReadKeyName(reader);
							}
							break;
						case '^':
							if (!readMenuKeys)
							{
								key |= AxKeys.Control;
							}
							else
							{
								menuKey |= AxKeys.Control;
							}
							break;
						case '~':
							if (!readMenuKeys)
							{
								key |= AxKeys.Alt;
							}
							else
							{
								menuKey |= AxKeys.Alt;
							}
							break;
						case '\n':

							// Lines without "::" or without a left key, including blank lines, are
							// dropped without error.
							if ((key != AxKeys.None) && readMenuKeys)
							{
								if (rtn.ContainsKey(key))
								{
									throw new Exception("Key code seen twice");
								}

								rtn.Add(key, menuKey);
							}
							menuKey = key = AxKeys.None;
							readMenuKeys = false;
							++lineCounter;
							break;
						case '_':
							// '_' counts only while the right side is still empty: "^S::_" yields
							// Control+S, but "^S::~_" keeps just Alt.
							if ((key != AxKeys.None) && (menuKey == AxKeys.None) && readMenuKeys)
							{
								menuKey = key;
							}

							break;
						// The guard reads and consumes the next character. A second ':' falls
						// through to the next case; anything else throws.
						case ':' when reader.Read() != ':':
							throw new Exception("Unrecognized Constant");
						
						case ':':
							readMenuKeys = true;

							break;
						case '#':
							int next;
							// This stops at a newline or at the end of the stream, so a comment on
							// the last line also closes that line.
							while ((next = reader.Read()) != '\n' && next != -1) { }
							// The comment consumed its own newline, so the line ends here.
							goto case '\n';
						case '\t':
						case '\r':
						case ' ':
							continue;
						default:
							{
								// Upper-casing makes 'a' and 'A' the same key. Only printable
								// ASCII from '!' to '~' is accepted, and any other character
								// throws.
								var c = ch.ToString().ToUpper()[0];
								if ((c >= 33) && (c <= 126))
								{
									if (!readMenuKeys)
									{
										key |= AxKeysFunctions.FromVirtualKey(c);
									}
									else
									{
										menuKey |= AxKeysFunctions.FromVirtualKey(c);
									}
								}
								else
								{
									throw new Exception($"Character {ch} not allowed.");
								}
								break;
							}
					}
				}
			}
			catch (Exception e)
			{
				// lineCounter starts at 1 and rises at each newline, so N is the 1-based line
				// where parsing stopped.
				error = $"Error at line {lineCounter}: {e.Message}";
				return null;
			}

			reader.Close();

			error = null;
			return rtn;
		}

		private static AxKeys ReadKeyName(StreamReader reader)
		{
			var sb = new StringBuilder();

			// Without a closing ']' this reads to the end of the stream. Enum.Parse is
			// case-sensitive, and it throws on an unknown name, which the caller reports as a line
			// error.
			for (var ch = reader.Read(); ch != ']' && ch != -1; ch = reader.Read())
			{
				sb.Append((char)ch);
			}

			return (AxKeys)Enum.Parse(typeof(AxKeys), sb.ToString());
		}
	}
}
