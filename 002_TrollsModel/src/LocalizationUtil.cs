/*
 * Builds uppercase localization keys from rule names by adding a fixed suffix or prefix, so troll
 * becomes TROLL_NAME. Each single-name builder returns null for a null or empty name. The params
 * overloads pass a one-element path to the single-name builder. Otherwise they join the uppercased
 * path parts through CreateRuleString.
 */
using System;
using System.Text;
using TrollsModel.Rules;

namespace TrollsModel
{
	public static class LocalizationUtil
	{
		public static string CreateNamedRuleString(INamedRule named)
		{
			return CreateNamedRuleString(named.Name);
		}

		public static string CreateGuideRuleString(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return name.ToUpper() + "_GUIDE";
			}
			return null;
		}

		public static string CreateNamedRuleString(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return name.ToUpper() + "_NAME";
			}
			return null;
		}

		public static string CreateStatRuleString(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return "STAT_" + name.ToUpper();
			}
			return null;
		}

		public static string CreateDescRuleString(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return name.ToUpper() + "_DESC";
			}
			return null;
		}

		/// <summary>
		/// A call with a single string argument binds to the string overload instead. This form
		/// handles arrays, so (army, spell) gives ARMY_SPELL_NAME.
		/// </summary>
		public static string CreateNamedRuleString(params string[] path)
		{
			if (path == null || path.Length == 1)
			{
				return CreateNamedRuleString(path[0]);
			}
			return CreateRuleString(null, "NAME", path);
		}

		public static string CreateActionRuleString(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return name.ToUpper() + "_ACTION";
			}
			return null;
		}

		public static string CreateDescRuleString(params string[] path)
		{
			if (path == null || path.Length == 1)
			{
				return CreateDescRuleString(path[0]);
			}
			return CreateRuleString(null, "DESC", path);
		}

		/// <summary>
		/// Joins the non-empty parts with underscores between them, then appends an underscore and
		/// the suffix. A null prefix adds nothing in front.
		/// </summary>
		private static string CreateRuleString(string prefix, string postFix, params string[] path)
		{
			StringBuilder builder = new StringBuilder();
			if (!String.IsNullOrEmpty(prefix))
			{
				builder.Append(prefix);
				builder.Append("_");
			}
			for (int i = 0; i < path.Length; i++)
			{
				string part = path[i];
				if (!String.IsNullOrEmpty(part))
				{
					builder.Append(part.ToUpper());
					if (i < path.Length - 1)
					{
						builder.Append("_");
					}
				}
			}
			if (!String.IsNullOrEmpty(postFix))
			{
				builder.Append("_");
				builder.Append(postFix);
			}
			return builder.ToString();
		}
	}
}
